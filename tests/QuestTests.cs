using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

using static Tests.GameStart;
namespace Tests
{
	/// <summary>
	/// A story quest of the game's own steps is given with the Player, counts the game's own events, is saved
	/// and loaded with the profile, completes and gives its reward.
	/// </summary>
	[Collection("Engine")]
	public class QuestTests : IDisposable
	{
		public QuestTests()
		{
			Engine.Reset();
			GameStart.ForgetPopulation();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
			GameStart.ForgetPopulation();
		}

		[Fact]
		public void TheSceneQuestCountsProductionSurvivesALoadCompletesAndGivesItsReward()
		{
			// The scene's quest "wheat": start producing wheat twice; it gives 50 coins.
			Player player = GameStart.Scene(1);
			QuestActionsOrder order = QuestActionsOrder.Existing.Find(q => q.OwnerQuest.id == "wheat");
			QuestActions act = order.Acts[0];
			Assert.Same(act, order.Active);
			int updates = 0;
			CBQuestManager.OnQuestUpdateProgress = (_act, _logic) => updates++;
			EntityBase farm = player.Entities.GetEntities(e => e.EntityData.name == "farm").Single();
			farm.GetData<ComponentJobQueueData>().AddJob(ItemDatabase.instance[4]);
			Assert.Equal(1, updates);
			Assert.Equal(1, act.GetObjectives()[0].Progress);
			Assert.False(act.IsComplete);
			Assert.False(order.TakeReward());

			player.Save();

			// The next start goes on from the saved progress.
			Player second = GameStart.Restart(1);
			order = QuestActionsOrder.Existing.Find(q => q.OwnerQuest.id == "wheat");
			act = order.Acts[0];
			Assert.Same(act, order.Active);
			Assert.Equal(1, act.GetObjectives()[0].Progress);
			int coins = second.Items.ItemCount(ItemDatabase.instance.basicCurrencyId);
			EntityBase loadedFarm = second.Entities.GetEntityByID(farm.ID);
			loadedFarm.GetData<ComponentJobQueueData>().AddJob(ItemDatabase.instance[4]);
			Assert.True(act.GetObjectives()[0].IsComplete);
			Assert.True(act.IsComplete);

			Assert.True(order.TakeReward());
			Assert.Equal(coins + 50, second.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
			Assert.Null(order.Active);
			Assert.False(order.TakeReward());
			CBQuestManager.OnQuestUpdateProgress = null;
		}

		[Fact]
		public void AStoryQuestShowsInTheActiveListProgressesByProductionAndItsRewardIsTakenInItsWindow()
		{
			Player player = GameStart.Scene(20);
			// The scene's two story quests of level 1, both new.
			UiActiveQuestButton[] buttons = HUD.instance.GetComponentsInChildren<UiActiveQuestButton>();
			Assert.Equal(2, buttons.Length);
			Assert.All(buttons, b => Assert.True(b.currentIsNew));
			UiActiveQuestButton button = buttons[0];

			// A tap on the quest opens its window: one step, 0 of 2, no reward to take yet.
			Click(button, "button");
			QuestsInterface window = GUIManager.Instance.GetWindow<QuestsInterface>();
			Assert.True(window.IsOpened);
			Assert.Equal("Grow wheat", window.transform.Find("title").GetComponent<Text>().text);
			Assert.False(button.currentIsNew);
			QuestObjectiveItem step = window.GetComponentInChildren<QuestObjectiveItem>();
			Assert.Equal("0/2", step.transform.Find("progress").GetComponent<Text>().text);
			Assert.False(window.transform.Find("takeButton").gameObject.activeSelf);

			// The step's hint closes the window and shows the farm, whose window starts wheat twice.
			Click(step, "hintButton");
			Assert.False(window.IsOpened);
			EntityBase farm = player.Entities.GetEntities(e => e.EntityData.name == "farm").Single();
			Tap(farm.ViewObjectWorldPosition);
			Tap(farm.ViewObjectWorldPosition);
			RecipePrefab wheat = GUIManager.Instance.GetWindow<UIProduceInterface>().GetComponentsInChildren<RecipePrefab>().Single();
			Click(wheat, "button");
			Click(wheat, "button");

			// Back in the quest's window, the reward's button pays 50 coins and the quest leaves the list.
			Click(button, "button");
			Assert.True(window.IsOpened);
			Assert.Equal("2/2", step.transform.Find("progress").GetComponent<Text>().text);
			int coins = player.Items.ItemCount(ItemDatabase.instance.basicCurrencyId);
			Click(window, "takeButton");
			Assert.Equal(coins + 50, player.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
			Assert.False(window.IsOpened);
			Engine.Step(0.02f);
			Assert.Single(HUD.instance.GetComponentsInChildren<UiActiveQuestButton>());

			// The button, given the other quest, hears the progress once; destroyed, no more.
			Assert.Single(CBQuestManager.OnQuestUpdateProgress.GetInvocationList(), d => d.Target == (object)button);
			Object.Destroy(button.gameObject);
			Engine.Step(0.02f);
			Assert.DoesNotContain(CBQuestManager.OnQuestUpdateProgress.GetInvocationList(), d => d.Target == (object)button);
		}

		[Fact]
		public void TheCityIsNamedInTheWindowThatItsBillboardOpensAndItsQuestCompletes()
		{
			Player player = GameStart.Scene(20);
			// The quest of level 2 is given at the level up.
			player.Items.AddItem(ItemDatabase.instance.expId, 100);
			Engine.Step(0.02f);
			GUIManager.Instance.CloseAllWindows(true);
			Engine.Step(0.02f);
			QuestActionsOrder quest = QuestActionsOrder.Existing.Find(q => q.OwnerQuest.id == "city");
			Assert.NotNull(quest.Active);
			Assert.True(CityBillboard.IsDefaultName);

			// The first tap selects the billboard, the second opens the city's window, where the name is typed.
			EntityBase billboard = player.Entities.GetEntities(e => e.EntityData.name == "Billboard").Single();
			Tap(billboard.ViewObjectWorldPosition);
			Tap(billboard.ViewObjectWorldPosition);
			UIHintInterface window = GUIManager.Instance.GetWindow<UIHintInterface>();
			Assert.True(window.IsOpened);
			InputField field = window.GetComponentInChildren<InputField>();
			Assert.Equal("Hometown", field.text);
			field.OnPointerDown(new PointerEventData(null));
			field.text = "Rivertown";
			field.OnSubmit(new BaseEventData(null));
			Assert.Equal("Rivertown", window.transform.Find("titleText").GetComponent<Text>().text);
			Assert.True(quest.Active.IsComplete);
			Assert.True(quest.TakeReward());

			// The name is kept with the profile.
			player.Save();
			GameStart.Restart(20);
			Assert.False(CityBillboard.IsDefaultName);
			Assert.Equal("Rivertown", CityBillboard.Instance.CityName);
		}
	}
}
