using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using GameServer;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Networking;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.SocialPlatforms;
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
			ForgetPopulation();
			((IDictionary)typeof(ServerDataTransfer).GetField("cached", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			Social.Active = new Local();
			SocialManager.Login();
			Engine.ResourcesFolder = Resources();
			new GameObject("DataManager").AddComponent<DataManager>();
			new GameObject("Areas").AddComponent<AreaManager>();
			SceneParts.BuildGUI();
			Engine.Step(0.02f);
		}

		public void Dispose()
		{
			Engine.Reset();
			ForgetPopulation();
		}

		private static void ForgetPopulation()
		{
			typeof(Population).GetField("infos", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		private static string Resources([CallerFilePath] string _file = "")
		{
			return Path.Combine(Path.GetDirectoryName(_file), "..", "resources");
		}

		[Fact]
		public void ACarOrderIsGeneratedFilledWithGoodsAndRewarded()
		{
			Player player = new GameObject("Player").AddComponent<Player>();
			DateTime giveUp = DateTime.Now.AddSeconds(10);
			while (!player.Loaded && DateTime.Now < giveUp)
			{
				Engine.Step(0.02f);
				Thread.Sleep(1);
			}
			Assert.True(player.Loaded);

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
