// Stand-in for ClockStone Audio Toolkit's AudioController (global namespace; src has the toolkit's AudioPickSubItemMode and
// AudioSubItemType enums). There is no audio output here, so playing an audio ID only traces it.
using UnityEngine;

public class AudioController : MonoBehaviour
{
	public static void Play(string audioID)
	{
		Play(audioID, null);
	}

	public static void Play(string audioID, Transform parentObj)
	{
		Debug.Log("AudioController.Play " + audioID + (parentObj != null ? " at " + parentObj.name : ""));
	}
}
