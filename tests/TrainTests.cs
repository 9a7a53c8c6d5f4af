using System;
using System.Reflection;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>
	/// The train's orders come from its generator (Tasks id 12), a wagon tap loads the goods from storage, which completes
	/// the order, and an order keeps its goods and rewards through a save.
	/// </summary>
	[Collection("Engine")]
	public class TrainTests : IDisposable
	{
		public TrainTests()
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
		public void AnOrderIsGeneratedLoadedFromStorageAndKeptThroughASave()
		{
			Player player = GameStart.StartPlayer(0);

			TaskData generator = TaskDatabase.instance[12];
			var quests = player.TrainQuests.GenerateQuestMulti(generator, 3, true);
			Assert.Equal(3, quests.Count);
			var request = new EntityRailway.Request(quests[0]);
			Item task = request.BaseQuest.tasks[0].Item;
			Assert.Contains(generator.Requests, _good => _good.id == task.id && task.Count >= 1 && task.Count <= _good.Count);
			Assert.NotEmpty(request.Rewards);

			Carriage wagon = new GameObject("Wagon").AddComponent<Carriage>();
			GameObject boxes = new GameObject("Boxes");
			typeof(Carriage).GetField("boxes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wagon, boxes);
			wagon.Init(request);
			EntityRailway.Request completed = null;
			wagon.OnComplete += _request =>
			{
				completed = _request;
				Assert.True(player.TrainQuests.complete(_request.BaseQuest));
			};

			// Nothing in storage: the tap loads nothing.
			foreach (QuestTask each in request.BaseQuest.tasks)
				player.Items.RemoveItem(each.Item.id, player.Items.ItemCount(each.Item.id));
			wagon.OnTap();
			Assert.False(request.IsComplete);

			foreach (QuestTask each in request.BaseQuest.tasks)
				player.Items.AddItem(each.Item.id, each.Item.Count + (each == request.BaseQuest.tasks[0] ? 1 : 0));
			wagon.OnTap();
			Assert.True(request.IsComplete);
			Assert.Same(request, completed);
			Assert.True(boxes.activeSelf);
			Assert.Equal(1, player.Items.ItemCount(task.id));

			var loaded = new EntityRailway.Request(JsonObject.FromJson(request.Serialize().ToJson()));
			Assert.True(loaded.IsComplete);
			Assert.Equal(task.id, loaded.BaseQuest.tasks[0].Item.id);
			Assert.Equal((int)task.Count, (int)loaded.BaseQuest.tasks[0].Item.Count);
			Object.DestroyImmediate(wagon.gameObject);
			Object.DestroyImmediate(boxes);
		}
	}
}
