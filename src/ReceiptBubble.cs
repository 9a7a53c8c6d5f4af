using UnityEngine;
using UnityEngine.UI;

public class ReceiptBubble : ItemBubble {
    public Image ItemIcon;
	/// <summary>
	/// The count is shown as a cost, "-" followed by the count, and the coin sprite goes
	/// to the inherited icon.
	/// </summary>
	internal void Set(int count, Sprite coinSprite, Sprite  iconSprite) {
        ItemIcon.sprite = iconSprite;
		SetReciept(count, coinSprite);
	}
}
