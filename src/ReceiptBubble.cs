using UnityEngine;
using UnityEngine.UI;

public class ReceiptBubble : ItemBubble {
    public Image ItemIcon;
	/// <summary>
	/// The bonus argument is shown as a cost, "-" followed by the count, and the coin sprite goes
	/// to the inherited icon.
	/// </summary>
	internal void Set(int bonus, Sprite coinSprite, Sprite  iconSprite) {
        ItemIcon.sprite = iconSprite;
		SetReciept(bonus, coinSprite);
	}
}
