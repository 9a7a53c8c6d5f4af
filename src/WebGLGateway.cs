using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using Mimenia.SDK.GUI;

public class WebGLGateway : MonoBehaviour
{
	double lastRun;

	void Awake () {
		DontDestroyOnLoad (this);
		SendMsg("started", "MimeniaEvt");
		lastRun = Clocks.time - 60f;
	}

	public static void SendMsg (string pMessage, string pReciever = "MimeniaEvt")
	{
#if UNITY_WEBGL
		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			Application.ExternalCall ("SendMessageFiL", pMessage, pReciever);
		}
#endif
	}

	void ExtMessage (string pMsg) {
		Debug.Log("message recieved " + pMsg);
		if (Screen.fullScreen) {
			Time.timeScale = 1f;
			return;
		} else {
			if (pMsg == "pause") {
				if (!GUIManager.Instance.GetWindow<UISuperFriendly>().IsOpened && !UIBank.instance.gameObject.activeSelf) {
					if (Player.FBAvailible) {
						Player.Current.Save();

						if (Clocks.time - lastRun > 180) {
							lastRun = Clocks.time;
							GUIManager.Instance.OpenWindow<UISuperFriendly>();
						}
					}
				}
				return;
			}

			if (pMsg == "unpause") {
				Time.timeScale = 1f;
				return;
			}	
		}
	}
}
