using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;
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
		/// Taps the shop button, goes on _next categories with the tile's button and taps the first cell.
		/// </summary>
		private static void Buy(int _next)
		{
			ShopButton.Instance.Button.onClick.Invoke();
			var shop = ShopWindow.instance;
			Assert.True(shop.IsOpened);
			for (int i = 0; i < _next; i++)
				shop.GetComponentInChildren<ShopSubCategoryItem>().Next.onClick.Invoke();
			shop.GetComponentInChildren<ShopItemPrefab>().GetComponentInChildren<Button>().onClick.Invoke();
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
	}
}
