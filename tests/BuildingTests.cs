using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Buildings from the start program's scene: the shop, buying and placing, moving, selling, storage and
	/// the population that houses bring.
	/// </summary>
	[Collection("Engine")]
	public class BuildingTests : IDisposable
	{
		public BuildingTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
			GameStart.ForgetPopulation();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		/// <summary>
		/// A click as the pointer gives it: only an active, interactable button answers.
		/// </summary>
		private static void Click(Component _owner, string _button)
		{
			_owner.transform.Find(_button).GetComponent<Button>().OnPointerClick(new PointerEventData(null));
		}

		/// <summary>
		/// Taps the shop button, goes on _next categories with the tile's button and taps the cell at _cell.
		/// </summary>
		private static void Buy(int _next, int _cell = 0)
		{
			Click(ShopButton.Instance, "Button");
			var shop = ShopWindow.instance;
			Assert.True(shop.IsOpened);
			for (int i = 0; i < _next; i++)
				Click(shop.GetComponentInChildren<ShopSubCategoryItem>(), "next");
			Click(shop.GetComponentsInChildren<ShopItemPrefab>()[_cell], "button");
		}

		[Fact]
		public void TheShopBuysAHouseThatIsPlacedOnTheMap()
		{
			var player = GameStart.Scene();
			int coins = (int)player.Items.Coins.Count;
			Buy(0);
			Assert.False(ShopWindow.instance.IsOpened);
			var site = player.Entities.GetEntity<EntityBuilder>();
			Assert.NotNull(site);
			Assert.Equal("house", site.Entity.name);
			Assert.Equal(coins, (int)player.Items.Coins.Count);
		}

		[Fact]
		public void ABuildingAboveThePlayersLevelIsNotSold()
		{
			var player = GameStart.Scene();
			player.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 1000);
			// The mill, beside the farm, wants level 2.
			Buy(1, 1);
			Assert.True(ShopWindow.instance.IsOpened);
			Assert.Equal("Level 2 needed", SoaringText.instance.GetComponentInChildren<Text>().text);
			Assert.Null(player.Entities.GetEntity<EntityBuilder>());
			Assert.Equal(1000, (int)player.Items.Coins.Count);
		}
	}
}
