// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api) as far as src calls it. No ad network is reached: an ad
// loads as soon as it is requested, and showing it plays nothing; a rewarded video then reports itself started, watched to
// the end (one reward) and closed, and an interstitial opened and closed. The plug-in's own AdFailedToLoadEventArgs, which
// src holds, is built here with it (stubs/Stubs.csproj).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId) { Debug.Log("MobileAds: initialized for " + appId); }
	}

	public class AdRequest
	{
		public List<string> Keywords { get; private set; }

		AdRequest(List<string> _keywords) { Keywords = _keywords; }

		public class Builder
		{
			public List<string> Keywords { get; } = new List<string>();

			public AdRequest Build() { return new AdRequest(new List<string>(Keywords)); }
		}
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class RewardBasedVideoAd
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		bool loaded;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		/// <summary>The video is watched to its end at once: started, rewarded, closed.</summary>
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdStarted?.Invoke(this, EventArgs.Empty);
			OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		bool loaded, destroyed;

		public InterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request)
		{
			if (destroyed) return;
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}

		public void Destroy()
		{
			destroyed = true;
			loaded = false;
		}
	}
}
