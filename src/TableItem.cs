using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// One icon of a producer's table of items (ItemTableController): shows a drop waiting to be claimed or the
/// growth of a job. A tap on a clickable icon that shows a drop claims that drop (the icon's collider is on its
/// sprite, so an empty icon takes no tap).
/// </summary>
public class TableItem : MonoBehaviour, IClickable
{
	[SerializeField] private SpriteRenderer icon;
	[SerializeField] private bool isClickable;
	[SerializeField] private bool autoScale = true;
	[SerializeField] private ItemTableController owner;

	public bool IsClickable { get { return isClickable; } set { isClickable = value; } }

	/// <summary>
	/// With it, a sprite is scaled so that its larger side is one unit.
	/// </summary>
	public bool AutoScale { get { return autoScale; } set { autoScale = value; } }

	/// <summary>
	/// The table, as ItemTableController.FindIcons sets it in the editor.
	/// </summary>
	public ItemTableController Owner { get { return owner; } set { owner = value; } }

	/// <summary>
	/// The drop or job that the icon shows (null when empty).
	/// </summary>
	public EntityProduction Drop { get; set; }

	/// <summary>
	/// Shows the sprite (none hides the icon); with _forget the icon also lets go of its drop.
	/// </summary>
	public void Set(Sprite _sprite, bool _forget)
	{
		if (_forget)
			Drop = null;
		icon.sprite = _sprite;
		icon.gameObject.SetActive(_sprite != null);
		if (_sprite != null && AutoScale)
		{
			float size = Mathf.Max(_sprite.bounds.size.x, _sprite.bounds.size.y);
			icon.transform.localScale = size > 0 ? Vector3.one / size : Vector3.one;
		}
	}

	public void Set(Sprite _sprite)
	{
		Set(_sprite, false);
	}

	public void Set(EntityDrop _drop)
	{
		Set(_drop, _drop.AsItem.icon);
	}

	public void Set(EntityDrop _drop, Sprite _sprite)
	{
		Set(_sprite, false);
		Drop = _drop;
	}

	public void Reset()
	{
		Set((Sprite)null, true);
	}

	public void OnTap()
	{
		var drop = Drop as EntityDrop;
		if (IsClickable && drop != null && Owner != null && Owner.Data != null)
			Owner.Data.ClaimDrop(drop);
	}
}
