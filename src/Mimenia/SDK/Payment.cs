using System;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Pays prices in goods from the current player's items. What the player lacks is offered for
	/// gems in UINeedResourcesInterface, at the goods' BasicPrice in coins over the coin value of a
	/// gem (the gems' own BasicPrice); goods without a price are only shown missing. When the gems
	/// do not suffice, or the lack is gems, the purchase fails and the gem bank opens for a payment.
	/// </summary>
	public static class Payment
	{
		public delegate void EventHandler();

		/// <summary>
		/// True while the success callback of a payment runs: what it grants was paid for.
		/// </summary>
		public static bool DidPaid { get; private set; }

		public static void Pay(Item item, StatisticTag phase, EventHandler onSuccess, EventHandler onFail = null, GameObject gameObject = null)
		{
			Pay(new List<Item> { item }, phase, onSuccess, onFail, gameObject);
		}

		/// <summary>
		/// Takes the items and calls onSuccess. When some are lacking nothing is taken: the shortage
		/// is offered for gems, and once it is bought the whole price is paid; onFail is called when
		/// the offer is declined or cannot be paid.
		/// </summary>
		public static void Pay(IList<Item> items, StatisticTag phase, EventHandler onSuccess, EventHandler onFail = null, GameObject gameObject = null)
		{
			PlayerItems playerItems = Player.Current.Items;
			foreach (Item item in items)
			{
				if (!playerItems.CanRemoveItem(item))
				{
					Offer(items, phase, () => Pay(items, phase, onSuccess, onFail, gameObject), () =>
					{
						UIBank.ShowGem(phase);
						if (onFail != null) onFail();
					}, onFail);
					return;
				}
			}

			foreach (Item item in items)
				playerItems.RemoveItem(item, gameObject, phase);

			DidPaid = true;
			if (onSuccess != null) onSuccess();
			DidPaid = false;
		}

		/// <summary>
		/// Offers what the player lacks of the price for gems: bought, retry runs; when it cannot be
		/// paid, cancel runs; declined, declined runs (a cancel that only undoes is given for both).
		/// </summary>
		public static void PurchaseShortage(IList<Item> price, StatisticTag phase, Action retry, Action cancel, Action declined = null)
		{
			Offer(price, phase, () => retry(), () => cancel(), () => declined?.Invoke());
		}

		private static void Offer(IList<Item> price, StatisticTag phase, EventHandler onBought, EventHandler onNotPaid, EventHandler onDeclined)
		{
			PlayerItems playerItems = Player.Current.Items;
			List<Item> shortage = new List<Item>(playerItems.NotEnought(new List<Item>(price)));
			int gems = GemPrice(shortage);
			// Lacking gems, the bank opens; goods without a price are shown missing, with no offer for gems.
			if (gems < 0 && shortage.Exists(item => item.id == ItemDatabase.instance.bankCurrencyId))
			{
				onNotPaid();
				return;
			}

			GUIManager.Instance.GetWindow<UINeedResourcesInterface>().Set(new List<Item>(price), gems, phase, () =>
			{
				if (playerItems.RemoveItem(ItemDatabase.instance.bankCurrencyId, gems, null, phase))
				{
					playerItems.AddItems(shortage, null, phase, ProcessMethod.NoCheck);
					onBought();
				}
				else
				{
					onNotPaid();
				}
			}, onDeclined, false);
		}

		/// <summary>
		/// The gems that the goods cost, rounded up; -1 when gems or goods without a price are among
		/// them.
		/// </summary>
		private static int GemPrice(List<Item> _items)
		{
			ItemData gem = ItemDatabase.instance.bankCurrency;
			int coins = 0;
			foreach (Item item in _items)
			{
				if (item.id == gem.id || item.Data.BasicPrice <= 0)
					return -1;
				coins += item.Data.BasicPrice * item.Count;
			}
			return Mathf.CeilToInt(coins / (float)gem.BasicPrice);
		}
	}
}
