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
using Mimenia.SDK.Quests;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.SocialPlatforms;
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
			typeof(Population).GetField("infos", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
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
			typeof(Population).GetField("infos", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		private static string Resources([CallerFilePath] string _file = "")
		{
			return Path.Combine(Path.GetDirectoryName(_file), "..", "resources");
		}

		[Fact]
		public void AnOrderIsGeneratedLoadedFromStorageAndKeptThroughASave()
		{
			Player player = new GameObject("Player").AddComponent<Player>();
			DateTime giveUp = DateTime.Now.AddSeconds(10);
			while (!player.Loaded && DateTime.Now < giveUp)
			{
				Engine.Step(0.02f);
				Thread.Sleep(1);
			}
			Assert.True(player.Loaded);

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
