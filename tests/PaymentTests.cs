using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Payment in goods by the Player of the start's scene, through its GUI.
	/// </summary>
	[Collection("Engine")]
	public class PaymentTests : IDisposable
	{
		private readonly Player player;

		public PaymentTests()
		{
			Engine.Reset();
			GameStart.NewDevice();
			player = GameStart.Scene();
		}

		public void Dispose()
		{
			Engine.Reset();
		}

		[Fact]
		public void PayTakesTheItemsWhenThePlayerHasThem()
		{
			player.Items.AddItem(7, 5);
			player.Items.AddItem(1, 150);
			bool paid = false;
			Payment.Pay(new List<Item> { new Item(7, 2), new Item(1, 100) }, StatisticTag.BUY, () => paid = Payment.DidPaid);

			Assert.True(paid);
			Assert.False(Payment.DidPaid);
			Assert.Equal(3, player.Items.ItemCount(7));
			Assert.Equal(50, player.Items.ItemCount(1));
		}

		[Fact]
		public void PayRefusesWhatThePlayerLacksAndTheBankSellsNothing()
		{
			player.Items.AddItem(7, 1);
			player.Items.AddItem(1, 150);
			bool paid = false, failed = false;
			Payment.Pay(new List<Item> { new Item(7, 2), new Item(1, 100) }, StatisticTag.BUY, () => paid = true, () => failed = true);

			// Nothing is taken; the lacking plank is offered for a gem, and without gems the bank opens.
			Assert.False(paid);
			Assert.Equal(1, player.Items.ItemCount(7));
			Assert.Equal(150, player.Items.ItemCount(1));
			var offer = GUIManager.Instance.GetWindow<UINeedResourcesInterface>();
			Assert.True(offer.IsOpened);
			offer.OkButtonClick();

			Assert.False(paid);
			Assert.True(failed);
			Assert.Equal(1, player.Items.ItemCount(7));
			Assert.Equal(150, player.Items.ItemCount(1));
			Assert.True(UIBank.instance.IsOpened);

			// No store here: buying a gem bundle gives nothing.
			UIBank.instance.GetComponentInChildren<BankBundlePrefab>().GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
			Assert.Equal(0, player.Items.ItemCount(ItemDatabase.instance.bankCurrencyId));
		}

		[Fact]
		public void TheLackingGoodsAreBoughtForGemsAndThenPaid()
		{
			player.Items.AddItem(7, 1);
			player.Items.AddItem(ItemDatabase.instance.bankCurrencyId, 5);
			bool paid = false;
			Payment.Pay(new Item(7, 2), StatisticTag.BUY, () => paid = true, null, null);
			// The offer's OK is pressable while the goods are lacking.
			GUIManager.Instance.GetWindow<UINeedResourcesInterface>().transform.Find("okButton").GetComponent<UnityEngine.UI.Button>()
				.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));

			// One plank of 20 coins, at 100 coins a gem, costs one gem.
			Assert.True(paid);
			Assert.Equal(0, player.Items.ItemCount(7));
			Assert.Equal(4, player.Items.ItemCount(ItemDatabase.instance.bankCurrencyId));
		}

		[Fact]
		public void TheStorageExtendsOnceItsPriceIsBought()
		{
			// The first extension costs 2 planks: one is held, the other is bought for a gem.
			player.Items.AddItem(7, 1);
			player.Items.AddItem(ItemDatabase.instance.bankCurrencyId, 5);
			int size = player.Items.Size;
			player.Items.ExtendStorage();
			var window = GUIManager.Instance.GetWindow<UIExtendStorageInterface>();
			Assert.True(window.IsOpened);
			Assert.NotNull(window.GetComponentInChildren<BuyItemPrefab>());

			window.transform.Find("extendButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			Assert.Equal(size, player.Items.Size);
			GUIManager.Instance.GetWindow<UINeedResourcesInterface>().OkButtonClick();

			Assert.Equal(size + ItemDatabase.instance.storageStep, player.Items.Size);
			Assert.Equal(0, player.Items.ItemCount(7));
			Assert.Equal(4, player.Items.ItemCount(ItemDatabase.instance.bankCurrencyId));
		}
	}
}
