using UnityEngine;

/// <summary>
/// Texture coordinates of sprites.
/// </summary>
public static class SpriteTools
{
	/// <summary>
	/// The sprite's rectangle in its texture's UV space (0..1), shrunk on every side by the inset in
	/// pixels, so that the neighbours in the atlas do not bleed in.
	/// </summary>
	public static Rect UVs(Sprite _sprite, Vector2 _inset = default)
	{
		Rect r = _sprite.rect;
		float w = _sprite.texture.width, h = _sprite.texture.height;
		return Rect.MinMaxRect((r.xMin + _inset.x) / w, (r.yMin + _inset.y) / h, (r.xMax - _inset.x) / w, (r.yMax - _inset.y) / h);
	}
}
