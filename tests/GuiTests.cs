/*
 * Drives the start scene's windows and dialogs through the game's GUIManager, UIDialog and HUD,
 * with Engine.Step and GameStart.RunUntil standing in for frames. The constructor gives each test
 * a reset engine and a new device. Shared helpers read the dialog's title and press one of its
 * buttons by its text. The profile test adds a local ProfileServer and two simulated devices that
 * sign in through the Local social platform, to see how a server profile is previewed, cancelled
 * and saved around.
 */
using System;
using System.Linq;
using System.Reflection;
using GameServer;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Networking;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>
	/// Windows and dialogs of the start's scene, through the game's own classes.
	/// </summary>
	[Collection("Engine")]
	public class GuiTests : IDisposable
	{
		public GuiTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		private static string Title()
		{
			return GUIManager.Instance.GetWindow<UIDialog>().transform.Find("title").GetComponent<Text>().text;
		}

		[Fact]
		public void WindowOpenedThroughManagerIsListedAndClosesWithEvent()
		{
			GameStart.Scene();
			// A hint shown as the window opens is hidden by it, once.
			int hidden = 0;
			// The hint is shown before the window opens; the later run shows that the handler was
			// called exactly once.
			SoaringText.instance.hideMessage += () => hidden++;
			SoaringText.instance.Init("hint");
			var window = GUIManager.Instance.OpenWindow<UISystemInfo>();
			Assert.True(window.IsOpened);
			Assert.True(window.gameObject.activeInHierarchy);
			Assert.Contains(window, GUIElement<WindowBase>.Opened);
			Assert.Same(window, GUIManager.GetOpened(typeof(UISystemInfo)));
			Assert.True(GUIManager.Instance.AnyWindowsOpened());

			int closed = 0;
			window.OnThisClosed += () => closed++;
			window.Close();

			Assert.False(window.IsOpened);
			// It plays its closing a frame at least, then hides.
			Assert.True(window.isClosing);
			Engine.Step(0.02f);
			Engine.Step(0.02f);
			Assert.False(window.gameObject.activeSelf);
			Assert.DoesNotContain(window, GUIElement<WindowBase>.Opened);
			Assert.Equal(1, closed);
			Assert.False(GUIManager.Instance.AnyWindowsOpened());
			Engine.Run(3, 0.1f);
			Assert.Equal(1, hidden);
		}

		[Fact]
		public void WindowWhoseTryCloseRefusesStaysOpen()
		{
			GameStart.Scene();
			HUD.instance.transform.Find("rouletteButton").GetComponent<Button>().onClick.Invoke();
			var window = GUIManager.Instance.GetWindow<UIRoulette>();
			Assert.True(window.IsOpened);

			// The wheel spins: the roulette refuses to close.
			UIRoulette.rolling = true;
			bool closed = false;
			window.OnThisClosed += () => closed = true;
			window.Close();
			Assert.True(window.IsOpened);
			Assert.False(closed);

			// rolling is static, so it must be cleared for the second Close to succeed, and it
			// stays cleared for later tests.
			UIRoulette.rolling = false;
			window.Close();
			Assert.False(window.IsOpened);
			Assert.True(closed);
		}

		[Fact]
		public void QueuedDialogsShowOneAfterAnotherAndButtonsRunTheirAction()
		{
			GameStart.Scene();
			bool first = false, second = false;
			UIDialog.ShowQueued("first", "one", new UIDialog.ButtonBlue("ok", () => first = true));
			UIDialog.ShowQueued("second", "two", new UIDialog.ButtonRed("ok", () => second = true));
			var dialog = GUIManager.Instance.GetWindow<UIDialog>();
			// ShowQueued does not open the dialog itself; the next frame shows the first queued
			// one.
			Assert.False(dialog.IsOpened);

			Engine.Step(0.02f);
			Assert.True(dialog.IsOpened);
			Assert.Equal("first", Title());
			Assert.Contains(dialog.GetComponentsInChildren<UIDialogText>(), t => t.Text.text == "one");

			// The second waits while the first is open.
			Engine.Step(0.02f);
			Engine.Step(0.02f);
			Assert.Equal("first", Title());

			dialog.GetComponentInChildren<UIDialogButton>().Button.onClick.Invoke();
			Assert.True(first);
			Assert.False(dialog.IsOpened);

			Engine.Step(0.02f);
			Assert.True(dialog.IsOpened);
			Assert.Equal("second", Title());
			Assert.False(second);
			var buttons = dialog.GetComponentsInChildren<UIDialogButton>();
			// The second dialog holds only its own button, with none left over from the first.
			Assert.Single(buttons);
			buttons[0].Button.onClick.Invoke();
			Assert.True(second);
			Assert.False(dialog.IsOpened);
		}

		private static void SignIn(string _id)
		{
			((Local)Social.Active).SignIn(_id, "Ann");
			SocialManager.Login();
		}

		private static void Press(string _text)
		{
			var dialog = GUIManager.Instance.GetWindow<UIDialog>();
			// Single fails the test unless exactly one button carries the text.
			dialog.GetComponentsInChildren<UIDialogButton>().Single(b => b.Text.text == _text).Button.onClick.Invoke();
		}

		[Fact]
		public void ProfileLoaderPreviewsANewerServerProfileAndCancelRestoresTheLocalOne()
		{
			// The server address is static, so it is pointed at the local server for this test and
			// restored in finally.
			string address = ServerConfig.uServer;
			using (ProfileServer server = new ProfileServer())
			{
				ServerConfig.uServer = server.Url;
				try
				{
					// A level 6 profile reaches the server: saved, then uploaded by a signed-in start.
					Player first = GameStart.Scene();
					first.level = 6;
					first.Save();
					SignIn("player-6");
					Player uploader = GameStart.Restart();
					Player.CloudInfo info = null;
					// Polls every step until the upload check reports a cloud profile, so the
					// level 6 profile is on the server before the second device starts.
					GameStart.RunUntil(() =>
					{
						uploader.CheckUploadedProfile(_info => info = _info);
						return info != null;
					});

					// Another device keeps a level 2 profile, and signs in with the scene's ProfileLoader.
					Engine.Reset();
					// A reset and a new device start over without the first device's local save,
					// while the server keeps its profile.
					GameStart.NewDevice();
					Player device = GameStart.Scene();
					device.level = 2;
					device.Save();
					SignIn("player-6");
					var dialog = GUIManager.Instance.GetWindow<UIDialog>();
					GameStart.RunUntil(() => dialog.IsOpened);
					Assert.Equal("Cloud Save", Title());

					Press("Preview");
					// Preview loads the server profile into the running player, so level 6 shows
					// while the device's own level 2 profile waits.
					GameStart.RunUntil(() => device.Loaded && device.level == 6);
					// After the preview settles, the dialog asks to replace, wait or cancel.
					GameStart.RunUntil(() => dialog.IsOpened, 0.1f);
					Assert.Equal(3, dialog.GetComponentsInChildren<UIDialogButton>().Length);

					Press("Cancel");
					Assert.False(dialog.IsOpened);
					// Cancel brings back the device's own level 2 profile.
					GameStart.RunUntil(() => device.Loaded && device.level == 2);
					// The loader destroyed with its scene in a preview leaves the sign-in event, and the next start saves.
					SignIn("player-6");
					GameStart.RunUntil(() => dialog.IsOpened);
					Press("Preview");
					GameStart.RunUntil(() => device.Loaded && device.level == 6);
					UnityEngine.Object.Destroy(((ProfileLoader)UnityEngine.Object.FindObjectOfType(typeof(ProfileLoader))).gameObject);
					Engine.Step(0.02f);
					// Checks that SocialManager's OnLogin no longer holds a handler from the
					// destroyed loader.
					Assert.False(GameStart.HoldsDestroyed<ProfileLoader>(typeof(SocialManager), "OnLogin"));
					Player next = GameStart.Restart();
					next.level = 3;
					Engine.Step(0.2f);
					next.Save();
					// The restarted game saves normally after the interrupted preview, so the
					// level 3 written here is what the next start reads.
					Assert.Equal(3, GameStart.Restart().level);
				}
				finally
				{
					ServerConfig.uServer = address;
				}
			}
		}

		[Fact]
		public void ItemDropShowsAndATapSendsItsParticlesToTheHudCounterThenTheNextDropShows()
		{
			Player player = GameStart.Scene();
			int gems = ItemDatabase.instance.bankCurrencyId, had = player.Items.ItemCount(gems);
			var counter = HUD.instance.GetComponentsInChildren<UIItemCountSlider>().Single(c => c.ItemId == gems);
			var text = counter.transform.Find("countText").GetComponent<Text>();
			var window = ItemDropInterface.instance;
			var image = window.transform.Find("itemImage").GetComponent<Image>();

			// Gems come to the player with their drop; planks drop next.
			player.Items.AddItem(gems, 5);
			window.Show(gems, 5);
			window.Show(7, 2);
			Engine.Step(0.02f);
			Assert.True(window.IsOpened);
			Assert.Same(ItemDatabase.instance[gems].icon, image.sprite);

			// The tap closes the drop and sends exactly one particle object into the HUD pool.
			window.OnPointerClick(null);
			Assert.False(window.IsOpened);
			SpawnPool pool;
			Assert.True(PoolManager.Pools.TryGetValue("HUD", out pool));
			var particles = pool.GetComponentsInChildren<AttractedParticles>();
			Assert.Single(particles);
			// The counter keeps the count of the drop's close until the particles arrive.
			player.Items.AddItem(gems, 3);
			Engine.Step(0.02f);
			// Although 8 gems were added in all, the counter still shows had + 5 until the
			// particles arrive, while the planks drop is already showing.
			Assert.Equal((had + 5).ToString(), text.text);
			Assert.True(window.IsOpened);
			Assert.Same(ItemDatabase.instance[7].icon, image.sprite);

			GameStart.RunUntil(() => !particles[0].gameObject.activeSelf && text.text == (had + 8).ToString());
		}

	}
}
