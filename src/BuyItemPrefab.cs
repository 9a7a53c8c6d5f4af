using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item cell of a price with a buy button, shown while the player lacks some of the item: it
/// offers the lacking part for gems (Payment.PurchaseShortage); bought, onBought runs, and without
/// enough gems the gem bank opens.
/// </summary>
public class BuyItemPrefab : ItemPrefab
{
	[SerializeField] private Button buyButton;

	private Item item;
	private Action onBought;
	private StatisticTag statisticTag;

	private void Awake()
	{
		buyButton.onClick.AddListener(Buy);
	}

	public void Init(Item _item, Action _onBought, StatisticTag _tag)
	{
		Init(_item);
		item = _item;
		onBought = _onBought;
		statisticTag = _tag;
		buyButton.gameObject.SetActive(Player.Current.Items.ItemCount(_item.id) < (int)_item.Count);
	}

	private void Buy()
	{
		Payment.PurchaseShortage(new List<Item> { item }, statisticTag, onBought, () => UIBank.ShowGem(statisticTag));
	}
}
