/*
 * Connects the Tapjoy SDK to the game: it shows a timed banner or video placement and an offer
 * wall, and turns earned Tapjoy currency into the game's bank currency. Awake subscribes to Tapjoy
 * and player events, and a successful connection creates both placements in static fields shared
 * by every instance. Showing a placement starts a five-second balance poll in Update. A positive
 * balance is spent on the Tapjoy side and credited to the current player, which ends the poll.
 */
namespace Mimenia.SDK.Plugins
{
	using System;
using System.Collections;
using System.Collections.Generic;
using IAP;
using Mimenia.SDK.Entities;
	using Mimenia.SDK.GUI;
	using Mimenia.SDK.IAP;
	using Mimenia.SDK.Items;
	using Mimenia.SDK.Quests;
	using Mimenia.SDK.Tools;
	using TapjoyUnity;
	using UnityEngine;

	public class TapjoyMimenia : MonoBehaviour
	{
		[NonSerialized] public bool isConnected;
		/// <summary>
		/// Copied from NativeTools in Awake. It picks the banner placement name, doubles the banner
		/// interval when true, and only then lets a past bank purchase end the banner timer.
		/// </summary>
		private static bool isLegal = true;
		private static float checkTimer;

		private void Awake() {
			isLegal = NativeTools.isLegal;
			Tapjoy.OnConnectSuccess += HandleConnectSuccess;
			Tapjoy.OnConnectFailure += HandleConnectFailure;
			Tapjoy.OnGetCurrencyBalanceResponse += OnGetCurrencyBalanceResponseHandler;
			Tapjoy.OnGetCurrencyBalanceResponseFailure += OnGetCurrencyBalanceResponseFailureHandler;
			Tapjoy.OnEarnedCurrency += OnGetCurrencyEarnedHandler;
			Player.OnAfterLoaded += OnGameLoaded;
			Player.OnLevelUp += OnLevelUp;

			// Covers a connection made before this component subscribed, when the connect event
			// would not fire again.
			if (Tapjoy.IsConnected) HandleConnectSuccess();
		}

		private void OnLevelUp(Player _player) {
			Tapjoy.SetUserLevel(Player.Current.level);
		}

		private void OnGameLoaded(Player _player, bool firstLoad) {
			if (_player.IsCurrent()) Tapjoy.SetUserLevel(Player.Current.level);
		}

		private void OnDestroy() {
			Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
			Tapjoy.OnConnectFailure -= HandleConnectFailure;
			Tapjoy.OnGetCurrencyBalanceResponse -= OnGetCurrencyBalanceResponseHandler;
			Tapjoy.OnGetCurrencyBalanceResponseFailure -= OnGetCurrencyBalanceResponseFailureHandler;
			Tapjoy.OnEarnedCurrency -= OnGetCurrencyEarnedHandler;
		}

		/// <summary>
		/// Seconds until the next banner attempt; once it drops below -15, Update returns early for
		/// the rest of the session.
		/// </summary>
		static float timer = 180;
		static float deltatime = 180;
		private void Update() {
			if (bannerShowed) {
				checkTimer -= Time.deltaTime;
				if (checkTimer < 0) {
					checkTimer = 5;
					Tapjoy.GetCurrencyBalance();
				}
			}

			// Starting at 180, the first frame that lands inside (-10, 0) decides: a buyer (with
			// isLegal) or a player below level 8 gets -15, which ends the checks; anyone else
			// triggers ShowBanner, which resets the timer to 180 or 360.
			if (timer < -15)
				return;
			timer -= Time.deltaTime;
			if (timer < 0 && timer > -10) {
				if (!String.IsNullOrEmpty(BankBundles.Buyed()) && isLegal) {
					timer = -15;
				} else {
					if (Player.Current.level >= 8) {
						ShowBanner();
					} else {
						timer = -15;
					}
				}
			}
		}

		static bool bannerShowed;

		public static void ShowBanner() {
			// The reset happens even when no placement exists yet, so a failed attempt still waits
			// a full interval.
			timer = deltatime;
			if (isLegal)
				timer *= 2;
			if (banner == null) return;

			if (banner.IsContentReady()) {
				banner.ShowContent();
				bannerShowed = true;
			} else {
				banner.RequestContent();
			}
		}

		public static bool OffersCached => place == null ? false : place.IsContentReady();

		public static void ShowOffers() {
			if (place == null) {
				SoaringText.instance.Init(Language.Get("no_internet"));
				return;
			}

			if (place.IsContentReady()) {
				place.ShowContent();
				place.RequestContent();
				bannerShowed = true;
			} else {
				place.RequestContent();
			}
		}

		private void OnApplicationPause(bool p) {
			// On resume the balance is queried again after a 2-second delay so currency earned
			// outside the app gets credited.
			if (!p) {
				StopAllCoroutines();
				StartCoroutine(lateAsk());
				if (place != null && !place.IsContentReady()) place.RequestContent();
			}
		}

		private IEnumerator lateAsk() {
			yield return new WaitForSeconds(2);
			Tapjoy.GetCurrencyBalance();
		}

		private long lastTimeAdd = 0;

		private void addItems(int balance) {
			// Debounce: a credit within 5 clock units of the previous one is not applied; a fresh
			// balance query is scheduled 2 seconds later instead.
			if (Clocks.time - lastTimeAdd < 5) {
				StopAllCoroutines();
				StartCoroutine(lateAsk());
				return;
			}

			lastTimeAdd = Clocks.time;

			// Spending the whole reported balance keeps the next balance response from crediting
			// the same currency again.
			Tapjoy.SpendCurrency(balance);
			var farmHouseEntity = Player.Current.Entities.GetEntity("Farm_House");
			Player.Current.Items.AddItem(ItemDatabase.instance.bankCurrencyId, balance, farmHouseEntity != null ? farmHouseEntity.ViewGameObject : null,
				StatisticTag.TapJoy, ProcessMethod.Final, DisplayType.Normal);
			bannerShowed = false;
		}

		void OnGetCurrencyEarnedHandler(string currencyName, int balance) {
			if (balance > 0)
				addItems(balance);
		}

		void OnGetCurrencyBalanceResponseHandler(string currencyName, int balance) {
			if (balance > 0)
				addItems(balance);
		}

		void OnGetCurrencyBalanceResponseFailureHandler(string errorMessage) {}

		public void HandleConnectSuccess () {
			Tapjoy.GetCurrencyBalance();
			isConnected = true;
			// The placement was just created, so the ShowBanner call below usually only requests
			// content.
			banner = TJPlacement.CreatePlacement(isLegal ? "Banner" : "Com video");
			banner.RequestContent();
			place = TJPlacement.CreatePlacement("Default");
			place.RequestContent();
			ShowBanner();
		}

		public void HandleConnectFailure () {}

		public void HandleViewWillOpen (int viewType) {}

		public void HandleViewDidOpen (int viewType) {}

		public void HandleViewWillClose (int viewType) {}

		public void HandleViewDidClose (int viewType) {
			Tapjoy.GetCurrencyBalance();
		}

		private static TJPlacement place;
		private static TJPlacement banner;
	}
}
