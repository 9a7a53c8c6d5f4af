using System;
using System.Linq;
using GameServer;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Networking;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>
	/// What a player does by tapping: the main interface's buttons and their windows, taps and long presses on the map.
	/// </summary>
	[Collection("Engine")]
	public class TapTests : IDisposable
	{
		public TapTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		/// <summary>
		/// A click as the pointer gives it: only an active, interactable button answers.
		/// </summary>
		private static void Click(Component _owner, string _button)
		{
			_owner.transform.Find(_button).GetComponent<Button>().OnPointerClick(new PointerEventData(null));
		}

		private static void Frames(int _count)
		{
			for (int i = 0; i < _count; i++)
				Engine.Step(0.02f);
		}

		[Fact]
		public void EachMainInterfaceButtonOpensItsWindowAndTheWindowCloses()
		{
			GameStart.Scene();
			var hud = HUD.instance;
			foreach (var (button, type) in new[] { ("friendsButton", typeof(UIFriendsInterface)), ("settingsButton", typeof(UISettingsInterface)),
				("bankButton", typeof(UIBank)), ("rouletteButton", typeof(UIRoulette)), ("storageButton", typeof(StoragePanel)) })
			{
				Click(hud, button);
				var window = GUIManager.GetOpened(type);
				Assert.NotNull(window);
				// The storage panel has no close button: a tap beside it, on the background, closes it.
				if (window.transform.Find("closeButton") != null)
					Click(window, "closeButton");
				else
					WindowBackground.Instance.OnPointerClick(new PointerEventData(null));
				Frames(2);
				Assert.False(window.gameObject.activeSelf);
			}
			Assert.False(GUIManager.Instance.AnyWindowsOpened());
		}

		[Fact]
		public void TheSettingsWindowTicksTheLanguageAndWritesAReport()
		{
			GameStart.Scene();
			Click(HUD.instance, "settingsButton");
			var settings = GUIManager.Instance.GetWindow<UISettingsInterface>();
			var english = settings.GetComponentsInChildren<LanguageToggleButton>().Single(l => l.myLanguage == LanguageCode.EN);
			english.GetComponent<Button>().OnPointerClick(new PointerEventData(null));
			Assert.Equal(LanguageCode.EN, Language.CurrentLanguage);
			Assert.True(english.transform.Find("okImage").GetComponent<Image>().enabled);

			// The report is offered once the settings close, and written on the player's word.
			Click(settings, "reportButton");
			Click(settings, "closeButton");
			Frames(3);
			var dialog = GUIManager.Instance.GetWindow<UIDialog>();
			Assert.True(dialog.IsOpened);
			string report = System.IO.Path.Combine(Application.persistentDataPath, "report.txt");
			System.IO.File.Delete(report);
			dialog.GetComponentsInChildren<UIDialogButton>().Single(b => b.Text.text == Language.Get("make_report")).Button.OnPointerClick(new PointerEventData(null));
			Assert.StartsWith("version:", System.IO.File.ReadAllText(report));
		}

		[Fact]
		public void TheCountersShowTheLoadedItems()
		{
			var player = GameStart.Scene();
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 100);
			player.Items.AddItem(ItemDatabase.instance.bankCurrencyId, 1);
			player.Items.AddItem(ItemDatabase.instance.expId, 30);
			player.Save(true);
			string saved = PlayerPrefs.GetString("data_0");
			Engine.Reset();

			// The next start on this device loads them.
			PlayerPrefs.SetString("data_0", saved);
			GameStart.Scene();
			var counters = HUD.instance.GetComponentsInChildren<UIItemCountSlider>();
			Assert.Equal(new[] { "100", "1", "30" }, counters.Select(c => c.GetComponentInChildren<Text>().text));
		}

		[Fact]
		public void ThePlayerVisitsAFriendFromTheFriendsButtonAndComesHome()
		{
			string address = ServerConfig.uServer;
			using (ProfileServer server = new ProfileServer())
			{
				ServerConfig.uServer = server.Url;
				try
				{
					// The friend's town, level 5, uploaded from the friend's device.
					GameStart.NewDevice();
					GameStart.Data();
					Player friend = GameStart.StartPlayer();
					friend.level = 5;
					friend.Save();
					Object.DestroyImmediate(friend.gameObject);
					((Local)Social.Active).SignIn("friend-5", "Bob");
					SocialManager.Login();
					Player uploader = GameStart.StartPlayer();
					Player.CloudInfo info = null;
					GameStart.RunUntil(() =>
					{
						uploader.CheckUploadedProfile(_info => info = _info);
						return info != null;
					});
					Engine.Reset();

					GameStart.NewDevice();
					Player home = GameStart.Scene();
					((Local)Social.Active).SignIn("ann-3", "Ann");
					((Local)Social.Active).AddFriend("friend-5", "Bob");
					SocialManager.Login();
					var hud = HUD.instance;
					Assert.False(hud.transform.Find("homeButton").gameObject.activeSelf);
					Click(hud, "friendsButton");
					var window = GUIManager.Instance.GetWindow<UIFriendsInterface>();
					Assert.False(window.transform.Find("loginRow").gameObject.activeSelf);
					window.GetComponentsInChildren<FriendsIcon>().Single().GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(null));
					GameStart.RunUntil(() => Player.Active != home && Player.Active.Loaded);
					Frames(5);
					Assert.Equal(5, Player.Active.level);

					Click(hud, "homeButton");
					GameStart.RunUntil(() => Player.Active == home && home.Loaded);
					Frames(5);
					Assert.False(hud.transform.Find("homeButton").gameObject.activeSelf);
				}
				finally
				{
					ServerConfig.uServer = address;
				}
			}
		}
	}
}
