using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using UnityEngine;
using Xunit;
using static Tests.GameStart;

namespace Tests
{
	/// <summary>
	/// The garbage of the default map: cleared by taps and counted by its story quest, which pays for it; the coin bush
	/// pays a tap and rests before the next.
	/// </summary>
	[Collection("Engine")]
	public class GarbageTests : IDisposable
	{
		public GarbageTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		[Fact]
		public void TappedGarbageIsClearedAndCountedByItsQuestWhichPaysForIt()
		{
			Player player = GameStart.Scene(20);
			QuestActionsOrder quest = QuestActionsOrder.Existing.Find(q => q.OwnerQuest.id == "garbage");
			// Three fifths of the four heaps of garbage and the coin bush.
			QuestActions.Objective objective = quest.Active.GetObjectives().Single();
			Assert.Equal(3, objective.Max);
			var garbage = player.Entities.GetEntities(e => e is EntityGarbage && !(e is EntityClicker));
			Assert.Equal(4, garbage.Count);

			// The first tap on a heap selects it, the second clears it.
			foreach (EntityBase heap in garbage.Take(3))
			{
				Tap(heap.ViewObjectWorldPosition);
				Tap(heap.ViewObjectWorldPosition);
				Assert.Null(player.Entities.GetEntityByID(heap.ID));
			}
			Assert.Equal(3, quest.Active.GetObjectives().Single().Progress);
			Assert.True(quest.Active.IsComplete);

			// Its reward: 5 coins for each of the 6 points of its cost, and 20 experience.
			int coins = player.Items.ItemCount(ItemDatabase.instance.basicCurrencyId);
			int experience = player.Items.ItemCount(ItemDatabase.instance.expId);
			Assert.True(quest.TakeReward());
			Assert.Equal(coins + 30, player.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
			Assert.Equal(experience + 20, player.Items.ItemCount(ItemDatabase.instance.expId));
		}

		[Fact]
		public void ATappedCoinBushPaysOnceAndRestsUntilItCanBeTappedAgain()
		{
			Player player = GameStart.Scene(20);
			EntityClicker bush = (EntityClicker)player.Entities.GetEntities(e => e is EntityClicker).Single();
			Assert.True(bush.IsActive);
			QuestType done = QuestType.None;
			QuestManagerBasic.OnCompleteQuestType += _type => done = _type;
			int coins = player.Items.ItemCount(ItemDatabase.instance.basicCurrencyId);

			// Selected by the first tap, paid by the second.
			Tap(bush.ViewObjectWorldPosition);
			Tap(bush.ViewObjectWorldPosition);
			Assert.Equal(coins + 5, player.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
			Assert.Equal(QuestType.TAP_TO_CLICKER, done);
			Assert.False(bush.IsActive);

			// Resting, it cannot be tapped; once rested it pays again.
			Tap(bush.ViewObjectWorldPosition);
			Assert.Equal(coins + 5, player.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
			Engine.Step(61f);
			Engine.Step(0.02f);
			Assert.True(bush.IsActive);
			Tap(bush.ViewObjectWorldPosition);
			Tap(bush.ViewObjectWorldPosition);
			Assert.Equal(coins + 10, player.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
			// Each paid tap counts for the achievement of the clickers.
			Assert.Equal(2, player.Achievements.Achivements.Single(a => a.questTypeNeeded == QuestType.TAP_TO_CLICKER).progress);
			QuestManagerBasic.OnCompleteQuestType = null;
		}
	}
}
