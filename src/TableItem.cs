using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// One icon of a producer's table of items (ItemTableController): shows a drop waiting to be claimed or the
/// growth of a job. A tap on a clickable icon that shows a drop claims that drop.
/// </summary>
public class TableItem : MonoBehaviour, IClickable
{
	[SerializeField] private SpriteRenderer icon;

	public bool IsClickable { get; set; }

	/// <summary>
	/// With it, a sprite is scaled so that its larger side is one unit.
	/// </summary>
	public bool AutoScale { get; set; } = true;

	public ItemTableController Owner { get; set; }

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
