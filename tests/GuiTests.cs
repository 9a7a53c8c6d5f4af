using System;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Issue 5: windows and dialogs, through the game's own classes on the GUI that SceneParts builds
	/// as the scene would.
	/// </summary>
	[Collection("Engine")]
	public class GuiTests : IDisposable
	{
		public GuiTests()
		{
			Engine.Reset();
			SceneParts.BuildGUI();
			Engine.Step(0.02f);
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
			Assert.False(window.gameObject.activeSelf);
			Assert.DoesNotContain(window, GUIElement<WindowBase>.Opened);
			Assert.Equal(1, closed);
			Assert.False(GUIManager.Instance.AnyWindowsOpened());
		}

		[Fact]
		public void WindowWhoseTryCloseRefusesStaysOpen()
		{
			UIRoulette.Show();
			var window = GUIManager.Instance.GetWindow<UIRoulette>();
			Assert.True(window.IsOpened);

			// The wheel spins: the roulette refuses to close.
			UIRoulette.rolling = true;
			bool closed = false;
			window.OnThisClosed += () => closed = true;
			window.Close();
			Assert.True(window.IsOpened);
			Assert.False(closed);

			UIRoulette.rolling = false;
			window.Close();
			Assert.False(window.IsOpened);
			Assert.True(closed);
		}

		[Fact]
		public void QueuedDialogsShowOneAfterAnotherAndButtonsRunTheirAction()
		{
			bool first = false, second = false;
			UIDialog.ShowQueued("first", "one", new UIDialog.ButtonBlue("ok", () => first = true));
			UIDialog.ShowQueued("second", "two", new UIDialog.ButtonRed("ok", () => second = true));
			var dialog = GUIManager.Instance.GetWindow<UIDialog>();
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
			Assert.Single(buttons);
			buttons[0].Button.onClick.Invoke();
			Assert.True(second);
			Assert.False(dialog.IsOpened);
		}
	}
}
