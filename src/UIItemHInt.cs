using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Hint window of an item: opens showing its icon and name. </summary>
public class UIItemHInt : WindowBase
{
	[SerializeField]
	private Image icon;

	[SerializeField]
	private Text nameText;

	public void Init(Item _item)
	{
		icon.sprite = _item.Data.icon;
		nameText.text = _item.Data.name.CapitalLocalize();
		Open();
	}
}
