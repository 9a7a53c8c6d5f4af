using System;
using System.Reflection;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>
	/// A tutorial of the game's own stages runs on the Player's load, and its play is saved with the profile.
	/// </summary>
	[Collection("Engine")]
	public class TutorialTests : IDisposable
	{
		public TutorialTests()
		{
			Engine.Reset();
			GameStart.Town();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		[Fact]
		public void ATutorialRunsOnLoadUntilItsConditionAndItsPlayIsSaved()
		{
			// Blocks the controls, then waits for level 2; it starts once, on the first load.
			GameObject holder = new GameObject("Tutorial");
			Tutorial tutorial = holder.AddComponent<Tutorial>();
			tutorial.SavegameKey = "intro";
			typeof(Tutorial).GetField("AutoStart", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tutorial, 2);
			tutorial.Stages.Add(holder.AddComponent<TutorialActionCtrl>());
			TutorialConditionOnLevel level = holder.AddComponent<TutorialConditionOnLevel>();
			level.Level = 2;
			level.WaitForAnimation = false;
			tutorial.Stages.Add(level);
			tutorial.RefreshLinks();

			Player player = GameStart.StartPlayer();
			Assert.True(Tutorials.IsPlaying(tutorial));
			Assert.Same(level, tutorial.Stage);
			Assert.Equal(GameCamera.Restrictions.Everything, GameCamera.GetRestrictions());
			Assert.Equal(1, Tutorials.PlayCount(tutorial));

			// A running tutorial keeps the profile from saving.
			player.Save();
			string saved = PlayerPrefs.GetString("data_0");
			player.Items.AddItem(player.Items.Coins.id, 5);
			player.Save();
			Assert.Equal(saved, PlayerPrefs.GetString("data_0"));

			player.level = 2;
			Engine.Step(0.02f);
			Assert.False(Tutorials.IsPlaying(tutorial));
			Assert.False(tutorial.IsPlaying());
			Assert.True(level.IsComplete);
			Assert.Equal(GameCamera.Restrictions.None, GameCamera.GetRestrictions());

			player.Save();
			Assert.NotEqual(saved, PlayerPrefs.GetString("data_0"));
			Object.DestroyImmediate(player.gameObject);

			// The next load reads the play count back, so the tutorial does not start again.
			Player second = GameStart.StartPlayer();
			Assert.Same(second, Player.Current);
			Assert.Equal(1, Tutorials.PlayCount(tutorial));
			Assert.False(Tutorials.IsPlaying(tutorial));
		}

		[Fact]
		public void ADialogStageShowsItsTextAndCompletesWhenThePlayerTapsNext()
		{
			// A dialog, then a wait for level 2: the dialog's Next button moves the tutorial on.
			GameObject holder = new GameObject("Tutorial");
			Tutorial tutorial = holder.AddComponent<Tutorial>();
			tutorial.SavegameKey = "dialog";
			typeof(Tutorial).GetField("AutoStart", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tutorial, 2);
			TutorialStageDialog dialog = holder.AddComponent<TutorialStageDialog>();
			dialog.Text = "expand_territory_text";
			tutorial.Stages.Add(dialog);
			TutorialConditionOnLevel level = holder.AddComponent<TutorialConditionOnLevel>();
			level.Level = 2;
			level.WaitForAnimation = false;
			tutorial.Stages.Add(level);
			tutorial.RefreshLinks();

			Player player = GameStart.StartPlayer();
			UITutorialInterface window = GUIManager.Instance.GetWindow<UITutorialInterface>();
			Assert.Same(dialog, tutorial.Stage);
			Assert.True(window.IsOpened);
			Text text = (Text)typeof(UITutorialInterface).GetField("text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
			Assert.Equal("Expand the town into this area?", text.text);
			Assert.True(UITutorialInterface.NextButton.gameObject.activeSelf);
			Assert.False(dialog.IsComplete);

			UITutorialInterface.NextButton.onClick.Invoke();
			for (int frame = 0; frame < 5; frame++)
			{
				Engine.Step(0.02f);
			}
			Assert.True(dialog.IsComplete);
			Assert.Same(level, tutorial.Stage);
			Assert.False(window.IsOpened);

			player.level = 2;
			Engine.Step(0.02f);
			Assert.False(Tutorials.IsPlaying(tutorial));
		}
	}
}
