using System;
using Mimenia.SDK.Plugins;
using UnityEngine;

/// <summary>
/// Item row of the generic dialog: one ItemPrefab cell ("have/need") per item of a
/// UIDialog.ItemList. An ItemListBuy row has BuyItemPrefab cells: a bought item refreshes the row.
/// </summary>
public class UIDialogItems : UIDialogPart
{
	[SerializeField] private GUIList items;

	private UIDialog.ItemList info;

	public override void Init(UIDialog _owner, UIDialog.Data _data, ref Action _onClosed)
	{
		info = (UIDialog.ItemList)_data;
		Refresh();
	}

	private void Refresh()
	{
		items.Clear();
		for (int i = 0; i < info.Items.Count; i++)
		{
			var cell = items.getElement(i, true);
			if (cell is BuyItemPrefab buy && info is UIDialog.ItemListBuy)
				buy.Init(info.Items[i], Refresh, StatisticTag.BUY);
			else
				((ItemPrefab)cell).Init(info.Items[i]);
		}
	}
}
