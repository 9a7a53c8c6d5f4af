using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.GameStart;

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

		/// <summary>
		/// Half-second frames of game time until done (a minute of game time at most).
		/// </summary>
		internal static void Until(Func<bool> _done)
		{
			for (int i = 0; i < 120 && !_done(); i++)
				Engine.Step(0.5f);
			Assert.True(_done());
		}

		/// <summary>
		/// A building acts on the tap that follows the one that selects it.
		/// </summary>
		internal static void TapBuilding(EntityBase _building)
		{
			Tap(_building.ViewObjectWorldPosition + Vector3.up * 0.5f);
			Tap(_building.ViewObjectWorldPosition + Vector3.up * 0.5f);
		}

		[Fact]
		public void TheFestivalIsRepairedStartedAndDoublesADrop()
		{
			Player player = GameStart.Scene();
			CBQuestManager quests = player.Quests;
			EntityBase festival = player.Entities.GetEntity("festival");
			var window = GUIManager.Instance.GetWindow<UIFestivalInterface>();
			Assert.NotNull(Festival.Instance);

			// Opened for a building without a queue, the progress window's speed-up takes no gems, and it closes.
			var progress = GUIManager.Instance.GetWindow<UIProgressFestival>();
			player.Items.AddItem(player.Items.Gems.id, quests.FestivalSpeedUp);
			int gems = player.Items.ItemCount(player.Items.Gems.id);
			WindowBase.Open<UIProgressFestival>(player.Entities.GetEntity("house"));
			Click(progress, "speedUpButton");
			Assert.Equal(gems, player.Items.ItemCount(player.Items.Gems.id));
			Click(progress, "closeButton");
			Assert.False(progress.IsOpened);

			// Broken: the tap offers the repair for its items.
			foreach (var item in quests.FestivalRepairItems)
				player.Items.AddItem(item.id, (int)item.Count);
			TapBuilding(festival);
			var repair = GUIManager.Instance.GetWindow<UIRepairFestival>();
			Assert.True(repair.IsOpened);
			Click(repair, "okButton");
			Assert.True(quests.FestivalIsRepaired);
			Assert.Equal(0, player.Items.ItemCount(quests.FestivalRepairItems[0].id));

			// Repaired: the window lists the festival's goods; each is loaded, then OK starts it.
			foreach (var item in quests.FestivalItems)
				player.Items.AddItem(item.id, (int)item.Count);
			TapBuilding(festival);
			Assert.True(window.IsOpened);
			foreach (LoadItemPrefab row in window.GetComponentsInChildren<LoadItemPrefab>())
				Click(row, "loadButton");
			Click(window, "okButton");
			Assert.True(quests.IsFestivalActive());
			Assert.Equal(quests.festivalMultiplier, CBQuestManager.currentFestivalMultiplier);

			// A second tap shows the festival running, with its bonus.
			TapBuilding(festival);
			Assert.False(window.IsOpened);
			Assert.True(progress.IsOpened);
			Assert.Equal("+ 100%", progress.transform.Find("bonusText").GetComponent<Text>().text);
			Click(progress, "closeButton");
			Assert.False(progress.IsOpened);

			// A farm's wheat comes twice over while the festival runs.
			EntityBase farm = player.Entities.GetEntity("farm");
			var queue = farm.GetData<ComponentJobQueueData>();
			queue.AddJob(ItemDatabase.instance[4]);
			Engine.Step(30);
			Engine.Step(0.02f);
			int wheat = player.Items.ItemCount(4);
			TapBuilding(farm);
			Assert.False(queue.GotDrop());
			Assert.Equal(wheat + 2, player.Items.ItemCount(4));

			// The festival ends on its timer.
			Engine.Step(quests.festivalTime);
			Engine.Step(0.02f);
			Assert.False(quests.IsFestivalActive());
			Assert.Equal(1f, CBQuestManager.currentFestivalMultiplier);

			// With no festival running, the progress window's speed-up takes no gems.
			gems = player.Items.ItemCount(player.Items.Gems.id);
			WindowBase.Open<UIProgressFestival>(festival);
			Click(progress, "speedUpButton");
			Assert.Equal(gems, player.Items.ItemCount(player.Items.Gems.id));
		}
	}
}
