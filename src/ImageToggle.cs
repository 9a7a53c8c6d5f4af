/*
 * Swaps an Image between two sprites when Active is set; Active starts true, but the sprite only
 * changes on the first set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageToggle : MonoBehaviour
{
	[SerializeField]
	private Sprite activeSprite, passiveSprite;
	[SerializeField]
	private Image image;

	private bool isActive = true;

	public bool Active
	{
		get { return isActive; }
		set
		{
			isActive = value;
			image.sprite = value ? activeSprite : passiveSprite;
		}
	}
}
