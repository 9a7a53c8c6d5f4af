using System;
using System.Linq;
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
	/// The port of the start's town: the ship is repaired and sent from the wharf, comes back on its timer, and what its
	/// tourists bought is collected from the wharf's bubble; the hotel's windows show its level, capacity and price, and it
	/// is upgraded for its goods.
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
				// The broken ship's repair is offered at the wharf, for its items; short of them, the shortage is
				// offered, and declined, nothing is taken.
				var repair = GUIManager.Instance.GetWindow<UIRepairShip>();
				var offer = GUIManager.Instance.GetWindow<UINeedResourcesInterface>();
				player.Items.AddItem(quests.ShipRepairItems[0].id, 1);
				FestivalTests.TapBuilding(wharf);
				GameStart.Click(repair, "okButton");
				Assert.True(offer.IsOpened);
				GameStart.Click(offer, "closeButton");
				Assert.False(quests.ShipIsRepaired);
				Assert.Equal(1, player.Items.ItemCount(quests.ShipRepairItems[0].id));

				player.Items.AddItem(quests.ShipRepairItems[0].id, (int)quests.ShipRepairItems[0].Count - 1);
				FestivalTests.TapBuilding(wharf);
				Assert.True(repair.IsOpened);
				GameStart.Click(repair, "okButton");
				Assert.True(quests.ShipIsRepaired);
				Assert.True(repaired);
				Assert.True(Wharf.Instance.transform.Find("Ship Repaired").gameObject.activeSelf);
				Assert.Equal(0, player.Items.ItemCount(quests.ShipRepairItems[0].id));
			}
			finally
			{
				CBQuestManager.OnShipRepaired -= onRepaired;
			}

			// The repaired ship comes to the wharf; a tap on the wharf sends it, and it is away for its wait time.
			FestivalTests.Until(() => Steamship.instance.available);
			FestivalTests.TapBuilding(wharf);
			Assert.True(quests.currentShipTimer > 0);
			Assert.False(Steamship.instance.available);
			// The ship comes back with tourists; what they buy in town is paid out at the wharf when it is next back.
			Engine.Step(quests.ShipWaitTime);
			EntityCitizen tourist = CitizenTests.Asking(player, "tourist");
			foreach (var task in tourist.Quest.tasks)
				player.Items.AddItem(task.Item.id, (int)task.Item.Count);
			CitizenTests.TapTwice(tourist, () => tourist.Quest == null);
			Assert.Equal(1, (int)quests.ShipRewardItem.Count);
			GameObject bubble = Wharf.Instance.transform.Find("WharfBubble").gameObject;
			Assert.False(bubble.activeSelf);
			FestivalTests.TapBuilding(wharf);
			Engine.Step(quests.ShipWaitTime);
			FestivalTests.Until(() => quests.currentShipTimer == 0);
			Assert.True(bubble.activeSelf);

			int coins = player.Items.ItemCount(player.Items.Coins.id);
			GameStart.Tap(bubble.GetComponent<Collider>().bounds.center);
			Assert.Equal(coins + quests.ShipCoinsPerSale, player.Items.ItemCount(player.Items.Coins.id));
			Assert.Equal(0, (int)quests.ShipRewardItem.Count);
			Assert.False(bubble.activeSelf);

			// The next start leaves no handler of this wharf's views on the repair event.
			GameStart.Restart();
			Assert.False(GameStart.HoldsDestroyed<PortViewer>(typeof(CBQuestManager), "OnShipRepaired"));
		}

		private static string Text(Component _window, string _name)
		{
			return _window.transform.Find(_name).GetComponent<Text>().text;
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
			// The hotel's window shows its level and the ship's capacity; the upgrade's, the capacity after it and its price.
			Assert.Equal(new[] { "Hotel level 1", "Capacity: 5" }, new[] { "levelText", "capacityText" }.Select(t => Text(window, t)));
			GameStart.Click(window, "upgradeButton");
			var upgrade = GUIManager.Instance.GetWindow<UIUpgradeHotelInterface>();
			Assert.True(upgrade.IsOpened);
			Assert.Equal(new[] { "Capacity: 5", "Upgrade to 6" }, new[] { "currentLevel", "nextLevel" }.Select(t => Text(upgrade, t)));
			Assert.Equal(quests.HotelUpgradeItems.Select(i => (int)i.Count + "/" + (int)i.Count),
				upgrade.GetComponentsInChildren<ItemPrefab>().Select(c => c.GetComponentInChildren<Text>().text));
			GameStart.Click(upgrade, "upgradeButton");
			Assert.Equal(1, quests.HotelLevel);
			Assert.Equal(capacity + 1, quests.currentShipCapacity);
			foreach (Item item in quests.HotelUpgradeItems)
				Assert.Equal(0, player.Items.ItemCount(item.id));

			// Without the goods nothing is paid: the shortage is offered instead.
			FestivalTests.TapBuilding(hotel);
			GameStart.Click(window, "upgradeButton");
			GameStart.Click(upgrade, "upgradeButton");
			Assert.Equal(1, quests.HotelLevel);
			Assert.Equal(capacity + 1, quests.currentShipCapacity);
			Assert.True(GUIManager.Instance.GetWindow<UINeedResourcesInterface>().IsOpened);
		}

		[Fact]
		public void TheTouristShopsUpgradesPayForMoreTouristsAndCoins()
		{
			Player player = GameStart.Scene();
			CBQuestManager quests = player.Quests;
			EntityBase shop = player.Entities.GetEntity("TouristShop");
			var window = GUIManager.Instance.GetWindow<UIUpgradeTouristShopInterface>();
			Item price = quests.TouristShopUpgradeItems[0];
			int capacity = quests.currentShipCapacity, wait = quests.ShipWaitTime;
			player.Items.AddItem(price.id, (int)price.Count * 3);

			FestivalTests.TapBuilding(shop);
			Assert.True(window.IsOpened);
			GameStart.Click(window, "coinsButton");
			Assert.Equal(2, quests.ShipCoinsPerSale);
			GameStart.Click(window, "serviceTimeButton");
			Assert.Equal(wait / 2, quests.ShipWaitTime);
			// More tourists: the boat's window shows the capacity and takes the price.
			GameStart.Click(window, "touristButton");
			var boat = GUIManager.Instance.GetWindow<UIUpgradeTouristBoatInterface>();
			Assert.True(boat.IsOpened);
			GameStart.Click(boat, "upgradeButton");
			Assert.Equal(capacity + 1, quests.currentShipCapacity);
			Assert.Equal(0, player.Items.ItemCount(price.id));
		}
	}
}
