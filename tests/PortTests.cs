using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The port of the start's town: the ship is repaired and sent from the wharf, comes back on its timer, and what its
	/// tourists bought is collected from the wharf's bubble; the hotel is upgraded for its goods.
	/// </summary>
	[Collection("Engine")]
	public class PortTests : IDisposable
	{
		public PortTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		[Fact]
		public void TheShipIsRepairedSentAndItsReturnCollectedAtTheWharf()
		{
			Player player = GameStart.Scene();
			CBQuestManager quests = player.Quests;
			EntityBase wharf = player.Entities.GetEntity("Wharf");
			bool repaired = false;
			Action onRepaired = () => repaired = true;
			CBQuestManager.OnShipRepaired += onRepaired;
			try
			{
				// The broken ship's repair is offered at the wharf, for its items.
				foreach (Item item in quests.ShipRepairItems)
					player.Items.AddItem(item.id, (int)item.Count);
				FestivalTests.TapBuilding(wharf);
				var repair = GUIManager.Instance.GetWindow<UIRepairShip>();
				Assert.True(repair.IsOpened);
				FestivalTests.Click(repair, "okButton");
				Assert.True(quests.ShipIsRepaired);
				Assert.True(repaired);
				Assert.Equal(0, player.Items.ItemCount(quests.ShipRepairItems[0].id));
			}
			finally
			{
				CBQuestManager.OnShipRepaired -= onRepaired;
			}

			// A tap on the wharf sends the docked ship; it is away for its wait time.
			FestivalTests.TapBuilding(wharf);
			Assert.True(quests.currentShipTimer > 0);
			// What the ship's tourists buy in town is paid out at the wharf once the ship is back.
			quests.ShipRewardItem.Count = 12;
			GameObject bubble = Wharf.Instance.transform.Find("WharfBubble").gameObject;
			Engine.Step(quests.ShipWaitTime);
			Engine.Step(0.02f);
			Assert.Equal(0, quests.currentShipTimer);
			Assert.True(bubble.activeSelf);

			int coins = player.Items.ItemCount(player.Items.Coins.id);
			FestivalTests.Tap(bubble.GetComponent<Collider>().bounds.center);
			Assert.Equal(coins + 12, player.Items.ItemCount(player.Items.Coins.id));
			Assert.Equal(0, (int)quests.ShipRewardItem.Count);
			Assert.False(bubble.activeSelf);
		}

		[Fact]
		public void TheHotelIsUpgradedForItsGoodsAndRefusedWithoutThem()
		{
			Player player = GameStart.Scene();
			CBQuestManager quests = player.Quests;
			EntityBase hotel = player.Entities.GetEntity("Hotel");
			var window = GUIManager.Instance.GetWindow<UIHotelInterface>();
			int capacity = quests.currentShipCapacity;

			foreach (Item item in quests.HotelUpgradeItems)
				player.Items.AddItem(item.id, (int)item.Count);
			FestivalTests.TapBuilding(hotel);
			Assert.True(window.IsOpened);
			FestivalTests.Click(window, "upgradeButton");
			Assert.Equal(1, quests.HotelLevel);
			Assert.Equal(capacity + 1, quests.currentShipCapacity);
			foreach (Item item in quests.HotelUpgradeItems)
				Assert.Equal(0, player.Items.ItemCount(item.id));

			// Without the goods nothing is paid: the shortage is offered instead.
			FestivalTests.TapBuilding(hotel);
			FestivalTests.Click(window, "upgradeButton");
			Assert.Equal(1, quests.HotelLevel);
			Assert.Equal(capacity + 1, quests.currentShipCapacity);
			Assert.True(GUIManager.Instance.GetWindow<UINeedResourcesInterface>().IsOpened);
		}
	}
}
