using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A car order is drawn from the delivery generator (Tasks.json id 1), becomes ready once the goods are held,
	/// takes them when completed and pays its coin reward; a new order takes its place on the board.
	/// </summary>
	[Collection("Engine")]
	public class DeliveryTests : IDisposable
	{
		public DeliveryTests()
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
		public void TheStationSendsAFilledOrderShowsItsCooldownAndPaysWhenTheCarIsBack()
		{
			Player player = GameStart.Scene();
			var station = player.Entities.GetEntity<EntityDelivery>();
			Vector3 roof = station.ViewObject.Transform.position + Vector3.up;

			GameStart.Tap(roof);
			GameStart.Tap(roof);
			var board = GUIManager.Instance.GetWindow<UICarQuests>();
			Assert.True(board.IsOpened);
			CarQuestInfo order = station.CarQuests[0];
			Assert.Equal(2, station.CarQuests.Count);
			Assert.InRange(order.tasks.Length, 1, 2);
			Assert.False(order.IsReady());
			foreach (OtherQuestTask task in order.tasks)
				player.Items.AddItem(task.Item.id, (int)task.Item.Count);
			Assert.True(order.IsReady());
			board.Open();
			int coins = player.Items.ItemCount(player.Items.Coins.id);
			int returns = 0;
			station.OnReturn += () => returns++;
			board.transform.Find("sendButton").GetComponent<Button>().onClick.Invoke();
			Assert.Same(order, station.ActiveCarQuest);
			foreach (OtherQuestTask task in order.tasks)
				Assert.Equal(0, player.Items.ItemCount(task.Item.id));

			// While the car is away, a tap shows the time left.
			CitizenTests.Frames(20);
			GameStart.Tap(roof);
			var progress = GUIManager.Instance.GetWindow<UIProgressDelivery>();
			Assert.True(progress.IsOpened);
			Assert.Equal(Mimenia.SDK.Tools.Clocks.SecToTime(station.GetData<ComponentJobQueueData>().GetCurrentJob().Timer),
				progress.transform.Find("timeText").GetComponent<Text>().text);

			GameStart.RunUntil(() => station.CanTakeReward, 0.5f);
			// The car is back once, and told so once.
			CitizenTests.Frames(10);
			Assert.Equal(1, returns);
			GameStart.Tap(roof);
			Assert.Null(station.ActiveCarQuest);
			Assert.True(order.GetCoinReward() > 0);
			Assert.Equal(coins + order.GetCoinReward(), player.Items.ItemCount(player.Items.Coins.id));
			// A new order takes the paid one's place on the board.
			Assert.Equal(2, station.CarQuests.Count);
			Assert.DoesNotContain(order, station.CarQuests);
		}
	}
}
