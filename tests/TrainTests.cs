using System;
using System.Linq;
using Mimenia.SDK.GUI;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>
	/// The railway of the start's town is repaired for its items; the train comes, a tap on each wagon loads its order's
	/// goods, the full train leaves and returns on its timer, and a tap on it pays.
	/// </summary>
	[Collection("Engine")]
	public class TrainTests : IDisposable
	{
		public TrainTests()
		{
			Engine.Reset();
		}

		public void Dispose()
		{
			Engine.Reset();
			GameStart.ForgetPopulation();
		}

		[Fact]
		public void TheRailwayIsRepairedAndATrainsFilledWagonsArePaid()
		{
			GameStart.NewDevice();
			Player player = GameStart.Scene();
			CBQuestManager quests = player.Quests;
			var railway = player.Entities.GetEntity<EntityRailway>();
			var train = player.Entities.GetEntity<EntityTrain>();
			Assert.True(quests.CheckTaskList(3));

			// The broken railway's tap offers its repair for its items.
			foreach (Item item in quests.TrainRepairItems)
				player.Items.AddItem(item.id, (int)item.Count);
			FestivalTests.TapBuilding(railway);
			var repair = GUIManager.Instance.GetWindow<UIRepairRailway>();
			Assert.True(repair.IsOpened);
			GameStart.Click(repair, "okButton");
			Assert.True(quests.TrainIsRepaired);
			Assert.True(railway.IsRepaired);
			Assert.Equal(0, player.Items.ItemCount(quests.TrainRepairItems[0].id));

			// The first train comes in empty; its tap takes the first reward, and it leaves and comes back with orders.
			FestivalTests.Until(() => train.IsAvailable);
			GameStart.Tap(Train.instance.GetComponent<Collider>().bounds.center);
			Assert.False(railway.IsFirst);
			FestivalTests.Until(() => train.IsAvailable && train.Requests.Length > 0 && train.Requests.All(r => r != null && !r.IsComplete));
			Assert.Equal(train.Requests.Length, quests.TrainQuest.tasks.Length);

			// Each wagon shows its order's goods; a tap without them shows what is missing, and nothing is loaded.
			foreach (Carriage wagon in Train.instance.Carriages)
				Assert.Same(train.Requests[wagon.Index].BaseQuest.tasks[0].Item.Data.icon,
					Bubbles.Get(Bubbles.GetBubbleNode(wagon.transform), "icon").GetComponentInChildren<SpriteRenderer>().sprite);
			Item goods = train.Requests[0].BaseQuest.tasks[0].Item;
			var missing = GUIManager.Instance.GetWindow<UINeedResourcesInterface>();
			GameStart.Tap(Train.instance.Carriages[0].MyCollider.bounds.center);
			Assert.True(missing.IsOpened);
			Assert.Equal(player.Items.ItemCount(goods.id) + "/" + (int)goods.Count, missing.GetComponentInChildren<ItemPrefab>().GetComponentInChildren<UnityEngine.UI.Text>().text);
			Assert.False(train.Requests[0].IsComplete);
			// Bought with too few gems, the offer opens the bank; closed, nothing is loaded.
			GameStart.Click(missing, "okButton");
			var bank = GUIManager.Instance.GetWindow<UIBank>();
			Assert.True(bank.IsOpened);
			GameStart.Click(bank, "closeButton");
			Assert.False(train.Requests[0].IsComplete);

			// Each wagon's tap loads its goods; the full train leaves.
			int coins = player.Items.ItemCount(player.Items.Coins.id);
			long reward = 0;
			foreach (EntityRailway.Request request in train.Requests)
			{
				foreach (QuestTask task in request.BaseQuest.tasks)
					player.Items.AddItem(task.Item.id, (int)task.Item.Count);
				reward += request.Rewards.Where(r => r.id == player.Items.Coins.id).Sum(r => (long)r.Count);
			}
			foreach (Carriage wagon in Train.instance.Carriages.ToArray())
				GameStart.Tap(wagon.MyCollider.bounds.center);
			Assert.All(train.Requests, r => Assert.True(r.IsComplete));
			Assert.Equal(0, player.Items.ItemCount(train.Requests[0].BaseQuest.tasks[0].Item.id));
			Assert.True(train.SecondsTillArrival > 0);
			Assert.False(train.IsAvailable);

			// It returns on its timer with the boxes; a tap on it pays the orders' rewards.
			Engine.Step(railway.Cooldown);
			FestivalTests.Until(() => train.IsAvailable);
			GameStart.Tap(Train.instance.GetComponent<Collider>().bounds.center);
			Assert.All(train.Requests, r => Assert.Null(r));
			// The orders' coins, and those of the levels that their experience reaches.
			Assert.True(reward > 0);
			Assert.InRange(player.Items.ItemCount(player.Items.Coins.id), coins + reward, coins + reward + 1500);
		}
}
}
