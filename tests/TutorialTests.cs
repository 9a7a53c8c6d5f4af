using System;
using System.IO;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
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

			// A run that is broken off does not count as played.
			intro.Begin();
			Assert.Equal(2, Tutorials.PlayCount(intro));
			intro.Break();
			Assert.Equal(1, Tutorials.PlayCount(intro));
		}

		[Fact]
		public void StagesEndCleanlyAndThePanelKeepsTheNextStep()
		{
			Player player = GameStart.Scene();
			EntityBase farm = player.Entities.GetEntities(e => e.EntityData.name == "farm").Single();
			EntityBase tree = player.Entities.GetEntities(e => e.EntityData.name == "tree").Single();
			Assert.Null(tree.GetData<ComponentJobQueueData>());
			var log = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(log);
			try
			{
				// Quest conditions with no targets complete at once; the animation waits for its OK.
				var tutorial = new GameObject("tutorial").AddComponent<TutorialBase>();
				tutorial.Stages.Add(tutorial.gameObject.AddComponent<TutorialConditionQuestDone>());
				tutorial.Stages.Add(tutorial.gameObject.AddComponent<TutorialConditionCitizenQuestDone>());
				tutorial.Stages.Add(tutorial.gameObject.AddComponent<TutorialStageShowAnimation>());
				var block = tutorial.gameObject.AddComponent<TutorialActionBlockEntity>();
				tutorial.Stages.Add(block);
				var produced = tutorial.gameObject.AddComponent<TutorialConditionEvent>();
				JsonUtility.FromJsonOverwrite("{\"typeName\":\"" + typeof(ComponentJobQueueData).FullName + "\"}", produced.TargetType);
				produced.EventName = "OnProduceEnqueue";
				produced.Type = TutorialConditionEvent.EventType.AnyTarget;
				tutorial.Stages.Add(produced);
				tutorial.RefreshLinks();
				tutorial.Begin();
				Assert.Same(tutorial.Stages[2], tutorial.Stage);
				Assert.Equal(GameCamera.Restrictions.Everything, GameCamera.GetRestrictions());

				// Its OK frees the camera; a null target is passed over, the farm is blocked, the tree has no job queue.
				tutorial.Targets.AddRange(new[] { null, farm, tree });
				UITraningAnim.instance.okButton.OnPointerClick(new PointerEventData(null));
				Frames();
				Assert.Equal(GameCamera.Restrictions.None, GameCamera.GetRestrictions());
				Assert.Same(produced, tutorial.Stage);
				Assert.False(farm.GetData<ComponentMapObjectData>().IsClickable);
				farm.GetData<ComponentJobQueueData>().AddJob(ItemDatabase.instance[4]);
				Assert.False(tutorial.IsPlaying());
				Assert.True(farm.GetData<ComponentMapObjectData>().IsClickable);

				// The delivery step ends on the car's return within its second; its camera follow is not made after.
				var station = player.Entities.GetEntity<EntityDelivery>();
				station.Vehicle.Send();
				Frames();
				Assert.False(station.Vehicle.available);
				tutorial.Stages.Clear();
				tutorial.Stages.Add(tutorial.gameObject.AddComponent<TutorialActionStartDeliveryStation>());
				tutorial.RefreshLinks();
				tutorial.Begin();
				station.Return();
				Assert.False(tutorial.IsPlaying());
				Frames(75);

				// A repair of the railway that the player does not own completes and ends.
				player.Entities.RemoveEntity(player.Entities.GetEntity<EntityRailway>(), false);
				tutorial.Stages.Clear();
				var railway = tutorial.gameObject.AddComponent<QuestLogicRepairRailway>();
				tutorial.Stages.Add(railway);
				tutorial.RefreshLinks();
				tutorial.Begin();
				Assert.False(tutorial.IsPlaying());
				Assert.True(railway.GetObjectivesInfo().IsComplete);
			}
			finally
			{
				Console.SetOut(stdout);
			}
			Assert.DoesNotContain("[Exception]", log.ToString());

			// The panel's Next or its close runs its step once, and the popup that the step shows keeps its own step.
			foreach (Action close in new Action[] { () => UITutorialInterface.NextButton.OnPointerClick(new PointerEventData(null)), () => UITutorialInterface.Hide(), () => GUIManager.Instance.CloseAllWindows(true) })
			{
				int first = 0, second = 0;
				UITutorialInterface.Show("a", () => { if (++first == 1) UITutorialInterface.Show("b", () => second++); });
				close();
				Frames();
				Assert.Equal(1, first);
				Assert.Equal(0, second);
				UITutorialInterface.NextButton.OnPointerClick(new PointerEventData(null));
				Frames();
				Assert.Equal(1, second);
				Assert.False(UITutorialInterface.IsOpen());
			}
		}
	}
}
