using System;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>
	/// The scene's first tutorial starts on a new profile, runs to its end by the player's taps, and its play is saved
	/// with the profile.
	/// </summary>
	[Collection("Engine")]
	public class TutorialTests : IDisposable
	{
		public TutorialTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		private static void Frames(int _count = 5)
		{
			for (int frame = 0; frame < _count; frame++)
				Engine.Step(0.02f);
		}

		[Fact]
		public void TheFirstTutorialRunsToItsEndByTaps()
		{
			Player player = GameStart.Scene(_tutorial: true);
			Tutorial intro = Tutorial.Existing.Find(t => t.SavegameKey == "intro");
			UITutorialInterface dialog = GUIManager.Instance.GetWindow<UITutorialInterface>();
			Assert.True(Tutorials.IsPlaying(intro));
			Assert.Equal(GameCamera.Restrictions.Everything, GameCamera.GetRestrictions());
			Assert.True(dialog.IsOpened);
			// The held camera stays under a drag.
			Vector3 view = GameCamera.instance.transform.position;
			GameStart.Drag(Vector3.zero, new Vector3(150, 100, 0));
			Assert.Equal(view, GameCamera.instance.transform.position);

			// A running tutorial keeps the profile from saving.
			string saved = PlayerPrefs.GetString("data_0");
			player.Items.AddItem(player.Items.Coins.id, 5);
			player.Save();
			Assert.Equal(saved, PlayerPrefs.GetString("data_0"));

			// The welcome dialog's Next; the cutscene plays out by itself; the animation window waits for its OK.
			UITutorialInterface.NextButton.OnPointerClick(new PointerEventData(null));
			Frames();
			UITraningAnim animation = GUIManager.Instance.GetWindow<UITraningAnim>();
			Assert.True(animation.IsOpened);
			Assert.Equal("Drag the map to look around.", animation.TitleText.text);
			animation.okButton.OnPointerClick(new PointerEventData(null));
			Frames();
			Assert.False(animation.IsOpened);
			// Freed, it moves with the drag that the animation asked for.
			GameStart.Drag(Vector3.zero, new Vector3(150, 100, 0));
			Assert.NotEqual(view, GameCamera.instance.transform.position);

			// Three sheaves of wheat lie on the map: a tap picks them up.
			ItemObject wheat = (ItemObject)Object.FindObjectOfType(typeof(ItemObject));
			Assert.Equal(0, player.Items.ItemCount(4));
			UnityEngine.Input.SetMousePosition(Camera.main.WorldToScreenPoint(wheat.transform.position));
			UnityEngine.Input.SetMouseButton(0, true);
			Engine.Step(0.02f);
			UnityEngine.Input.SetMouseButton(0, false);
			Frames();
			Assert.Equal(3, player.Items.ItemCount(4));
			Assert.Null((ItemObject)Object.FindObjectOfType(typeof(ItemObject)));

			// The last dialog's Next ends the tutorial and frees the controls.
			Assert.True(dialog.IsOpened);
			UITutorialInterface.NextButton.OnPointerClick(new PointerEventData(null));
			Frames();
			Assert.False(Tutorials.IsPlaying(intro));
			Assert.Equal(GameCamera.Restrictions.None, GameCamera.GetRestrictions());
			Assert.Equal(1, Tutorials.PlayCount(intro));

			// Its play is saved: the next load does not start it again.
			player.Save();
			Assert.NotEqual(saved, PlayerPrefs.GetString("data_0"));
			GameStart.Restart(_tutorial: true);
			intro = Tutorial.Existing.Find(t => t.SavegameKey == "intro");
			Assert.Equal(1, Tutorials.PlayCount(intro));
			Assert.False(Tutorials.IsPlaying(intro));
		}
	}
}
