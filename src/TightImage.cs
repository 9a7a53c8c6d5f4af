/*
 * A UI mesh effect that replaces the Image's mesh with the sprite's own triangles, mapped into the
 * RectTransform's rect. When preserveAspect is set, the sprite is fitted into the rect first. The
 * mesh is left unchanged when the effect is inactive or the mesh is empty, when there is no source
 * Image or sprite, or when the sprite is unpacked or packed as rectangles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;

/// <summary>
/// Trim the image mesh and UVs to match necessary dimensions.
/// </summary>
[AddComponentMenu("UI/Effects/TightImage")]
public class TightImage : BaseMeshEffect {
	[SerializeField] private Image spriteHolder;

	public override void ModifyMesh (VertexHelper _helper) {

		if (!IsActive() || _helper.currentVertCount == 0 || spriteHolder == null) {
			return;
		}

		Sprite sprite = spriteHolder.sprite;

		if (sprite == null || !sprite.packed || sprite.packingMode == SpritePackingMode.Rectangle) {
			return;
		}
			
		Color color = spriteHolder.color;
		// origUVs receives the sprite's local vertex positions and origVerts its texture UVs; the
		// loop below uses them in those roles.
		Vector2[] origUVs = sprite.vertices;
		Vector2[] origVerts = sprite.uv;
		ushort[] tris = sprite.triangles;
			
		// get the UI element bounds
		RectTransform rt = GetComponent<RectTransform>();
		Rect rect = rt.rect;
	
		// calculate the new bounds, here I attempt to account for aspect ratio
		if (spriteHolder.preserveAspect) {
			float ratio = 1f;
			ratio = sprite.rect.width / sprite.rect.height;
			Rect aspectRect = new Rect(rect);
			// Example: a 200x100 rect with a 50x100 sprite (ratio 0.5) gives a 50x100 fit. If the
			// fitted width would reach or exceed the rect's width, the width is clamped and the
			// height is derived instead.
			aspectRect.width = rect.height * ratio;

			// resize the x value if needed
			if (rect.width <= aspectRect.width) {
				aspectRect.width = rect.width;
				aspectRect.height = aspectRect.width / ratio;
			}
			float xDif = rect.width - aspectRect.width;
			float yDif = rect.height - aspectRect.height;
			// The spare space is shared according to the pivot. A pivot of 0.5 keeps the fit
			// centred, and a pivot of 0 moves the centre back by half the spare space, to the min
			// edge.
			aspectRect.center = rect.center + Vector2.Scale(new Vector2(xDif, yDif), (rt.pivot - Vector2.one * 0.5f) * 1F);
			rect = aspectRect;
		}
		Vector2 uvDifMult = new Vector2(1f / sprite.rect.width, 1f / sprite.rect.height);
		_helper.Clear();

		for (int i = 0; i < origUVs.Length; i++) {
			// Units times pixelsPerUnit plus the pivot give pixels inside the sprite rect, and
			// uvDifMult scales that to 0..1. For a 100x100 sprite at 100 ppu with pivot (50,50),
			// vertex (-0.5,-0.5) maps to 0,0, the rect's min corner.
			Vector2 xy = origUVs[i] * sprite.pixelsPerUnit + sprite.pivot;
			xy = Vector2.Scale(xy, uvDifMult);
			_helper.AddVert(Rect.NormalizedToPoint(rect, xy), color, origVerts[i]);
		}

		for (int i = 0; i < tris.Length; i += 3) {
			// The indices refer to the vertices just added, in the same order, because the helper
			// was cleared first.
			_helper.AddTriangle(tris[i], tris[i + 1], tris[i + 2]);
		}
	}
}
