using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The festival place of the start's town: repaired for its items, started for its goods, it multiplies the drops
	/// while it runs and ends on its timer.
	/// </summary>
	[Collection("Engine")]
	public class FestivalTests : IDisposable
	{
		public FestivalTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		internal static Button Button(Component _window, string _name)
		{
			return _window.transform.Find(_name).GetComponent<Button>();
		}

		[Fact]
		public void TheFestivalIsRepairedStartedAndDoublesADrop()
		{
			Player player = GameStart.Scene();
			CBQuestManager quests = player.Quests;
			EntityBase festival = player.Entities.GetEntity("festival");
			var window = GUIManager.Instance.GetWindow<UIFestivalInterface>();
			Assert.NotNull(Festival.Instance);

			// Broken: the tap offers the repair for its items.
			foreach (var item in quests.FestivalRepairItems)
				player.Items.AddItem(item.id, (int)item.Count);
			Assert.False(window.Open(festival));
			var repair = GUIManager.Instance.GetWindow<UIRepairFestival>();
			Assert.True(repair.IsOpened);
			Button(repair, "okButton").onClick.Invoke();
			Assert.True(quests.FestivalIsRepaired);
			Assert.Equal(0, player.Items.ItemCount(quests.FestivalRepairItems[0].id));

			// Repaired: the window lists the festival's goods; each is loaded, then OK starts it.
			foreach (var item in quests.FestivalItems)
				player.Items.AddItem(item.id, (int)item.Count);
			Assert.True(window.Open(festival));
			foreach (LoadItemPrefab row in window.GetComponentsInChildren<LoadItemPrefab>())
				Button(row, "loadButton").onClick.Invoke();
			Button(window, "okButton").onClick.Invoke();
			Assert.True(quests.IsFestivalActive());
			Assert.Equal(quests.festivalMultiplier, CBQuestManager.currentFestivalMultiplier);

			// A second tap shows the festival running, with its bonus.
			Assert.False(window.Open(festival));
			var progress = GUIManager.Instance.GetWindow<UIProgressFestival>();
			Assert.True(progress.IsOpened);
			Assert.Equal("+ 100%", progress.transform.Find("bonusText").GetComponent<Text>().text);
			Button(progress, "closeButton").onClick.Invoke();
			Assert.False(progress.IsOpened);

			// A farm's wheat comes twice over while the festival runs.
			EntityBase farm = EntityBase.Create(EntityDatabase.instance[2], new Vector3(2, 0, 2), null, player.Entities);
			var queue = farm.GetData<ComponentJobQueueData>();
			queue.AddJob(ItemDatabase.instance[4]);
			Engine.Step(30);
			Engine.Step(0.02f);
			int wheat = player.Items.ItemCount(4);
			Assert.True(queue.ClaimDrop());
			Assert.Equal(wheat + 2, player.Items.ItemCount(4));

			// The festival ends on its timer.
			Engine.Step(quests.festivalTime);
			Engine.Step(0.02f);
			Assert.False(quests.IsFestivalActive());
			Assert.Equal(1f, CBQuestManager.currentFestivalMultiplier);
		}
	}
}
