using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;

/// <summary>
/// An item lying on the map: a tap picks it up, the current player gets it, and it is gone.
/// </summary>
public class ItemObject : MonoBehaviour, IClickable
{
	private Item item;

	public Item Item => item;

	/// <summary> Lays the item on the map at _position. </summary>
	public static ItemObject Create(Item _item, Vector3 _position)
	{
		GameObject go = new GameObject("item " + (_item.Data != null ? _item.Data.name : string.Empty));
		go.transform.position = _position;
		go.AddComponent<BoxCollider>();
		ItemObject itemObject = go.AddComponent<ItemObject>();
		itemObject.item = new Item(_item);
		return itemObject;
	}

	public void OnTap()
	{
		if (item == null || Player.Current == null || !Player.Current.Items.AddItem(item, gameObject))
			return;
		item = null;
		Destroy(gameObject);
	}
}
