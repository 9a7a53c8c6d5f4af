using System;
using System.Linq;
using GameServer;
using Mimenia.SDK;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.GUI;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Networking;
using Mimenia.SDK.Plugins;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Tests.GameStart;

namespace Tests
{
	/// <summary>
	/// The outside services from the start's scene: the store, ads, the promo banners and quit window, the offer wall.
	/// </summary>
	[Collection("Engine")]
	public class ServicesTests : IDisposable
	{
		public ServicesTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		private static void Frames(float _seconds)
		{
			for (float time = 0; time < _seconds; time += 0.1f)
				Engine.Step(0.1f);
		}

		private static int Gems(Player _player)
		{
			return (int)_player.Items.Gems.Count;
		}

		/// <summary>
		/// Opens the bank from the main interface and presses the buy button of the first bundle; the bundle.
		/// </summary>
		private static VirtualGood BuyFirstGems()
		{
			HUD.instance.transform.Find("bankButton").GetComponent<Button>().onClick.Invoke();
			var cell = GUIManager.Instance.GetWindow<UIBank>().GetComponentsInChildren<BankBundlePrefab>().First();
			cell.transform.Find("buyButton").GetComponent<Button>().onClick.Invoke();
			Frames(1.5f);
			return BankBundles.bundles.First(b => b.id == ItemDatabase.instance.bankCurrencyId);
		}

		[Fact]
		public void ABankPurchaseIsRefusedByTheStoreAndGrantsNothing()
		{
			var player = GameStart.Scene();
			int gems = Gems(player);

			var bundle = BuyFirstGems();

			Assert.Equal(gems, Gems(player));
			Assert.Equal(0, player.LifeTimeValue.GetBuyCount(bundle._tag));
		}

		[Fact]
		public void APaidPurchaseGrantsItsGemsOnce()
		{
			var player = GameStart.Scene();
			int gems = Gems(player);
			var bundle = BankBundles.bundles.First(b => b.id == ItemDatabase.instance.bankCurrencyId);

			UnityPurchasing.ApprovePayment(bundle.tag);
			BuyFirstGems();
			BuyFirstGems();

			Assert.Equal(gems + bundle.amount, Gems(player));
			// Registered for the server's check, whose stand-in cannot verify the receipt: not a paying player.
			GameStart.RunUntil(() => player.LifeTimeValue.GetBuyCount(bundle._tag) == 1);
			Assert.False(player.LifeTimeValue.isPaying);
		}

		[Fact]
		public void TheQuitWindowOpensOnEscapeWithABanner()
		{
			string address = ServerConfig.uServer;
			using (var server = new ProfileServer())
			{
				ServerConfig.uServer = server.Url;
				try
				{
					GameStart.Scene();
					GameStart.RunUntil(() => BannerRouter.IsInitialized);

					UnityEngine.Input.SetKey(KeyCode.Escape, true);
					Engine.Step(0.02f);
					UnityEngine.Input.SetKey(KeyCode.Escape, false);
					Engine.Step(0.02f);

					var window = GUIManager.Instance.GetWindow<QuitWindow>();
					Assert.True(window.IsOpened);
					Assert.True(window.QuitButton.gameObject.activeSelf);
					Assert.True(window.bannerButton.gameObject.activeSelf);
					Assert.Equal("Another Town", window.bannerButton.GetComponentInChildren<Text>(true).text);
				}
				finally
				{
					ServerConfig.uServer = address;
				}
			}
		}

		[Fact]
		public void TheOfferWallOpensFromItsButtonAndPaysWhatIsEarned()
		{
			var player = GameStart.Scene();
			int gems = Gems(player);

			var button = GameObject.Find("GUI/mainUI/TapJoyButton").GetComponent<TapJoyButton>();
			button.OnPointerUp(new PointerEventData(EventSystem.current));
			Assert.Equal("Default", TJPlacement.LastShown);

			// An offer done on the wall: the next balance check pays it as gems.
			Tapjoy.Earn(7);
			Frames(6);
			Assert.Equal(gems + 7, Gems(player));
		}
	
		[Fact]
		public void APresentOnTheMapIsTappedAndPaysItsGifts()
		{
			var player = GameStart.Scene();
			int coins = (int)player.Items.Coins.Count;
			var present = (Present)UnityEngine.Object.FindObjectOfType(typeof(Present));

			Vector3 point = Camera.main.WorldToScreenPoint(present.transform.position);
			UnityEngine.Input.SetMousePosition(point);
			UnityEngine.Input.SetMouseButton(0, true);
			Engine.Step(0.02f);
			UnityEngine.Input.SetMouseButton(0, false);
			var window = GUIManager.Instance.GetWindow<UIGiftInterface>();
			GameStart.RunUntil(() => window.IsOpened);
			Assert.False(present.gameObject.activeSelf);
			Assert.Equal(new[] { "100", "2" }, window.GetComponentsInChildren<ItemPrefab>().Select(c => c.GetComponentInChildren<Text>().text));

			// A tap beside the window closes it and collects the gifts, once.
			GUIManager.Instance.GetComponentInChildren<WindowBackground>(true).OnPointerClick(null);
			Frames(0.5f);
			Assert.Equal(coins + 100, (int)player.Items.Coins.Count);
			Assert.Equal(2, player.Items.ItemCount(7));
		}
	
		[Fact]
		public void TheRouletteRollsStopsAndPaysThePrizeUnderThePointer()
		{
			var player = GameStart.Scene();
			HUD.instance.transform.Find("rouletteButton").GetComponent<Button>().onClick.Invoke();
			var roulette = GUIManager.Instance.GetWindow<UIRoulette>();
			Frames(0.5f);
			Assert.True(roulette.IsOpened);
			var sectors = roulette.GetComponentsInChildren<UIRouletteSector>();
			Assert.Equal(8, sectors.Length);
			Assert.All(sectors, s => Assert.True(s.myItem.Count > 0));
			var pointer = roulette.transform.Find("detector");

			for (int roll = 0; roll < 5; roll++)
			{
				var prizes = sectors.ToDictionary(s => s, s => s.myItem);
				var before = prizes.Values.Select(i => i.id).Distinct().ToDictionary(id => id, id => player.Items.ItemCount(id));
				Click(roulette, "rollButton");
				Frames(0.5f);
				Assert.True(UIRoulette.rolling);
				// The window stays while the wheel spins.
				Click(roulette, "closeButton");
				Frames(0.1f);
				Assert.True(roulette.IsOpened);
				GameStart.RunUntil(() => !UIRoulette.rolling, 0.1f);

				// The prize of the sector under the pointer is paid, and a new one takes its place.
				var under = sectors.OrderBy(s => Vector3.Distance(s.transform.position, pointer.position)).First();
				var won = prizes[under];
				Assert.Equal(before[won.id] + (int)won.Count, player.Items.ItemCount(won.id));
				Assert.NotSame(won, under.myItem);
				Assert.Equal(0, roulette.GetComponentInChildren<HingeJoint2D>().GetComponent<Rigidbody2D>().angularVelocity);
			}
		}

		/// <summary>
		/// Experience up to the level that shows videos; the level-up windows closed.
		/// </summary>
		private static void LevelFive(Player _player)
		{
			while (_player.level < 5)
			{
				_player.Items.AddItem(ItemDatabase.instance.expId, 1000);
				Frames(0.2f);
			}
			GUIManager.Instance.CloseAllWindows(true);
			// The ad network's stand-in has a video a few seconds after the start or the last one.
			Frames(6);
		}

		/// <summary>
		/// Taps the locked zone; the video button of its dialog, or null when none is offered.
		/// </summary>
		private static UIDialogButton ZoneVideoButton()
		{
			var zone = GameObject.Find("Zone South");
			Assert.False(zone.GetComponent<Area>().Unlocked);
			Tap(zone.transform.position);
			var dialog = GUIManager.Instance.GetWindow<UIDialog>();
			Assert.True(dialog.IsOpened);
			return dialog.GetComponentsInChildren<UIDialogButton>().SingleOrDefault(b => b.name.StartsWith("videoButtonPart"));
		}

		[Fact]
		public void TheVideoButtonOfALockedZoneGivesItsItemPastAFullStorage()
		{
			var player = GameStart.Scene();
			// A show with no video loaded reports its failure (a video left loaded is spent first).
			bool? shown = null;
			AdsMimenia.ShowRewardVideo(null, "none");
			AdsMimenia.ShowRewardVideo(_ok => shown = _ok, "none");
			Frames(0.2f);
			Assert.Equal(false, shown);
			LevelFive(player);
			player.Items.AddItem(4, player.Items.Size - player.Items.StorageItemsCount());

			ZoneVideoButton().Button.onClick.Invoke();
			Frames(0.5f);

			Assert.Equal(1, player.Items.ItemCount(7));
			Assert.False(GameObject.Find("Zone South").GetComponent<Area>().Unlocked);
		}

		[Fact]
		public void TheVideoButtonIsOfferedFromLevelFiveUntilThePoolOfVideosIsSpent()
		{
			var player = GameStart.Scene();
			Frames(6);
			Assert.Null(ZoneVideoButton());
			GUIManager.Instance.CloseAllWindows(true);

			// Three videos in the pool; each plank is spent before the next, so that the zone still lacks it.
			LevelFive(player);
			for (int video = 1; video <= 3; video++)
			{
				ZoneVideoButton().Button.onClick.Invoke();
				Frames(6);
				Assert.True(player.Items.RemoveItem(7, 1));
			}
			Assert.Null(ZoneVideoButton());
		}

		[Fact]
		public void AnalyticsEventsOfAPostCutOffByADestroyAreSentByTheNextHandle()
		{
			GameStart.Scene();
			var handle = (StatisticsHandleMimenia)UnityEngine.Object.FindObjectOfType(typeof(StatisticsHandleMimenia));
			Func<StatisticsHandleMimenia, string> pending = _handle => _handle.Serialize()?.ToString() ?? "";
			handle.SetEvent("cut");
			// The event leaves the queue for the post (the server's stand-in refuses it, so it would come back).
			GameStart.RunUntil(() => { handle.SendEvents(); return !pending(handle).Contains("cut"); });
			UnityEngine.Object.DestroyImmediate(handle.gameObject);

			var next = new GameObject("Statistics").AddComponent<StatisticsHandleMimenia>();
			Assert.Contains("cut", pending(next));
			GameStart.RunUntil(() => { next.SendEvents(); return !pending(next).Contains("cut"); });
		}
	}
}
