using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item cell: icon and count text. Init(Item) shows "have/need", green when the player holds
/// enough and red when not; Init(id, count) shows the given count text.
/// </summary>
public class ItemPrefab : GUIItem
{
	public static readonly Color GoodColor = new Color32(112, 222, 58, 255);
	public static readonly Color BadColor = new Color32(255, 42, 0, 255);

	[SerializeField] protected Text countText;
	[SerializeField] protected Image image;

	public virtual void Init(Item _item)
	{
		image.sprite = _item.Data.icon;
		int need = (int)_item.Count;
		int have = Player.Current.Items.ItemCount(_item.id);
		countText.color = have >= need ? GoodColor : BadColor;
		countText.text = have + "/" + need;
	}

	public void Init(int _id, string _count)
	{
		image.sprite = ItemDatabase.instance[_id].icon;
		countText.text = _count;
	}
}
