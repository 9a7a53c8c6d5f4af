/*
 * Rotates a promotional icon on a timer. The object is hidden on Awake and waits for the router to
 * initialize. After firstShowDelay it picks a random icon, waits for its texture, scales it in,
 * shows it for rotationPeriod seconds and scales it out. It then hides and schedules the next pick
 * after delayPeriod. Timer callbacks and coroutines share myFile, the icon currently shown.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Mimenia.SDK;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Networking;
using Mimenia.SDK.Tools;
using UnityEngine;

public class BannerRouterButton : BannerButton
{
	[SerializeField]
	protected TweenScale scaler;

	[SerializeField]
	protected int rotationPeriod = 8;
	[SerializeField]
	protected int firstShowDelay = 15;
	[SerializeField]
	protected int delayPeriod = 30;

	void Awake()
	{
		gameObject.SetActive(false);
		if (BannerRouter.IsInitialized)
		{
			OnInitialized();
		}
		else
		{
			BannerRouter.OnInitialized += OnInitialized;
		}
	}

	void OnDestroy()
	{
		BannerRouter.OnInitialized -= OnInitialized;
		// Both unsubscriptions keep callbacks from reaching a destroyed object.
		Clocks.Unsubscribe(this);
	}

	void OnInitialized()
	{
		StartTimer(firstShowDelay);
	}

	void StartTimer(int _time)
	{
		Clocks.Subscribe(this, Clocks.time + _time, ShowIcon);
	}

	void ShowIcon()
	{
		StopAllCoroutines();
		// Passes the current icon's checksum, or an empty string on the first pick.
		myFile = BannerRouter.GetRandomIcon(myFile == null ? string.Empty : myFile.Checksum);
		if (myFile != null)
		{
			GUIManager.Instance.CallInQueue(() =>
					{
						Clocks.Coroutine(WaitAndReset());
					}
			);
		}
		else
		{
			// No icon came back, so the next attempt is scheduled after delayPeriod.
			StartTimer(delayPeriod);
		}
	}

	IEnumerator WaitAndReset()
	{

		if (myFile != null)
		{
			Task<Texture2D> loader = myFile.GetTextureAsync();
			// Polls the task once per frame until it completes.
			while (!loader.IsCompleted)
			{
				yield return null;
			}
			gameObject.SetActive(true);
			scaler.ResetToBeginning();
			scaler.PlayForward();
			Init(myFile);
			Mimenia.SDK.Statistics.SetEvent("ICON_SHOW", myFile.Checksum);
			yield return new WaitForSeconds(rotationPeriod);
			scaler.PlayReverse();
			// Waits each frame while the scaler stays enabled.
			while (scaler.enabled)
			{
				yield return null;
			}
		}
		yield return null;
		// The next cycle is scheduled even when myFile was null.
		StartTimer(delayPeriod);
		gameObject.SetActive(false);
	}

	public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData _eventData)
	{
		BannerRouter.ClickIcon(myFile);
	}

}
