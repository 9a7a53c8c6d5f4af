using System;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A car order is drawn from the delivery generator (Tasks.json id 1), becomes ready once the goods are held,
	/// takes them when completed and pays its coin reward.
	/// </summary>
	[Collection("Engine")]
	public class DeliveryTests : IDisposable
	{
		public DeliveryTests()
		{
			Engine.Reset();
			GameStart.ForgetPopulation();
			GameStart.Town();
		}

		public void Dispose()
		{
			Engine.Reset();
			GameStart.ForgetPopulation();
		}

		[Fact]
		public void ACarOrderIsGeneratedFilledWithGoodsAndRewarded()
		{
			Player player = GameStart.StartPlayer(0);

			QuestInfo quest = player.CitizenQuests.GenerateQuest(TaskDatabase.instance[1]);
			var order = new CarQuestInfo { quest = quest, tasks = new OtherQuestTask[quest.tasks.Count] };
			for (int i = 0; i < quest.tasks.Count; i++)
				order.tasks[i] = new OtherQuestTask(order, quest.tasks[i].Item, _QuestHelper.ToItems(quest.rewards));
			Assert.InRange(order.tasks.Length, 1, 2);
			Assert.False(order.IsReady());

			foreach (OtherQuestTask task in order.tasks)
				player.Items.AddItem(task.Item.id, (int)task.Item.Count);
			Assert.True(order.IsReady());
			int coins = player.Items.ItemCount(player.Items.Coins.id);
			Assert.True(order.GetCoinReward() > 0);

			Assert.True(player.CitizenQuests.complete(quest));
			foreach (OtherQuestTask task in order.tasks)
			{
				Assert.Equal(0, player.Items.ItemCount(task.Item.id));
				player.Items.AddItems(task.RewardItems, null, Mimenia.SDK.Plugins.StatisticTag.DELIVERY_REWARD);
			}
			Assert.False(order.IsReady());
			Assert.Equal(coins + order.GetCoinReward(), player.Items.ItemCount(player.Items.Coins.id));
		}
	}
}
