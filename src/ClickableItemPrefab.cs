using Mimenia.SDK;
using UnityEngine.EventSystems;

/// <summary>
/// An item cell that names its item when tapped (while showHint is set): the cell of an order's task.
/// </summary>
public class ClickableItemPrefab : ItemPrefab, IPointerClickHandler
{
	/// <summary>
	/// The item that the cell shows.
	/// </summary>
	public int myId;

	public bool showHint;

	public void OnPointerClick(PointerEventData _eventData)
	{
		if (showHint)
			SoaringText.instance.Init(Language.Get(ItemDatabase.instance[myId].name));
	}
}
