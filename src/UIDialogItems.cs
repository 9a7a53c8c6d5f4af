using System;
using UnityEngine;

/// <summary>
/// Item row of the generic dialog: one ItemPrefab cell ("have/need") per item of a
/// UIDialog.ItemList; an ItemListBuy row is made from its own template.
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
			((ItemPrefab)items.getElement(i, true)).Init(info.Items[i]);
		}
	}
}
