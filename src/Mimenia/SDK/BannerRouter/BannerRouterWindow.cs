/*
 * Shows one router banner. LoadBanner picks a banner into myFile. OnOpen shows the button with
 * that banner, logs BANNER_SHOW and writes the install reward into infoText.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Networking;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.BannerRouter
{
	public class BannerRouterWindow : WindowBase
	{
		public BannerButton bannerButton;
		protected LoadedFile myFile;
		public Text infoText;

		protected void UpdateBanners(bool hasNew)
		{
			LoadBanner();
		}

		protected void LoadBanner(string _checksum = "")
		{
			// An empty checksum picks a random banner, passing the current banner's checksum; any
			// other checksum looks up that banner.
			myFile = string.IsNullOrEmpty(_checksum) ? BannerRouter.GetRandomBanner(myFile == null ? string.Empty : myFile.Checksum) : BannerRouter.FindBanner(_checksum);
		}

		public override void OnOpen()
		{
			base.OnOpen();
			// The button is hidden first so that it stays hidden when no banner is loaded.
			bannerButton.gameObject.SetActive(false);
			if (myFile != null)
			{
				bannerButton.gameObject.SetActive(true);
				bannerButton.Init(myFile);
				Statistics.SetEvent("BANNER_SHOW", myFile.Checksum);
			}
			if (infoText != null)
			{
				infoText.text = BannerRouter.Instance.InstallRewardRubies.ToString();
			}
		}
	}
}
