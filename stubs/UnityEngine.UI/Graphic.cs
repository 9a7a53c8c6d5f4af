// Stand-in for UnityEngine.UI's graphics (Unity is not on this machine): Graphic, MaskableGraphic, Text, Image, RawImage,
// VertexHelper, IMeshModifier and BaseMeshEffect. Each keeps what the code sets; marked-dirty geometry is rebuilt
// (OnPopulateMesh, then the mesh modifiers on the object) when the canvases update (Canvas.ForceUpdateCanvases).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public int currentVertCount => m_Verts.Count;

		public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			UIVertex v = UIVertex.simpleVert;
			v.position = position; v.color = color; v.uv0 = uv0;
			m_Verts.Add(v);
		}
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

		public void FillMesh(Mesh mesh)
		{
			mesh.Clear();
			mesh.vertices = m_Verts.ConvertAll(v => v.position).ToArray();
			mesh.colors = m_Verts.ConvertAll(v => (Color)v.color).ToArray();
			mesh.uv = m_Verts.ConvertAll(v => v.uv0).ToArray();
			mesh.triangles = m_Indices.ToArray();
			mesh.RecalculateBounds();
		}

		public void Dispose() { Clear(); }
	}

	public abstract class Graphic : UIBehaviour
	{
		static readonly HashSet<Graphic> s_Dirty = new HashSet<Graphic>();
		static Graphic() { Canvas.willRenderCanvases += RebuildDirty; }

		static void RebuildDirty()
		{
			var dirty = new List<Graphic>(s_Dirty);
			s_Dirty.Clear();
			foreach (Graphic g in dirty)
				if (g != null && g.IsActive()) g.Rebuild(CanvasUpdate.PreRender);
		}

		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		[SerializeField] protected Material m_Material;
		[NonSerialized] bool m_VertsDirty, m_MaterialDirty, m_LayoutDirty;
		/// <summary>
		/// Each graphic keeps its own mesh here, while Unity's workerMesh is one shared static
		/// scratch mesh whose content is handed on to the CanvasRenderer.
		/// </summary>
		[NonSerialized] Mesh m_Mesh;

		public static Material defaultGraphicMaterial { get; } = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };

		public virtual Color color { get { return m_Color; } set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();
		public virtual Material defaultMaterial => defaultGraphicMaterial;
		public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { if (m_Material != value) { m_Material = value; SetMaterialDirty(); } } }
		// The geometry built by the last rebuild.
		public Mesh workerMesh => m_Mesh ?? (m_Mesh = new Mesh());

		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		/// <summary>
		/// Only the flag is set here, while Unity's Graphic also queues its rect with
		/// LayoutRebuilder, so a text or sprite change starts no layout rebuild in this stub.
		/// </summary>
		public virtual void SetLayoutDirty() { m_LayoutDirty = true; }
		public virtual void SetVerticesDirty() { m_VertsDirty = true; s_Dirty.Add(this); }
		public virtual void SetMaterialDirty() { m_MaterialDirty = true; s_Dirty.Add(this); }

		protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
		protected override void OnDisable() { s_Dirty.Remove(this); base.OnDisable(); }

		public virtual void Rebuild(CanvasUpdate update)
		{
			if (update != CanvasUpdate.PreRender) return;
			if (m_VertsDirty) { UpdateGeometry(); m_VertsDirty = false; }
			// Material changes only clear this flag here; Unity's Graphic sends the material and
			// texture to its CanvasRenderer at this step.
			m_MaterialDirty = false;
			m_LayoutDirty = false;
		}

		protected virtual void UpdateGeometry()
		{
			using (var vh = new VertexHelper())
			{
				if (rectTransform != null && rectTransform.rect.width >= 0f && rectTransform.rect.height >= 0f) OnPopulateMesh(vh);
				foreach (IMeshModifier m in GetComponents<IMeshModifier>()) m.ModifyMesh(vh);
				vh.FillMesh(workerMesh);
			}
		}

		// A quad over the rect, in this graphic's colour.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			AddQuad(vh, r, new Rect(0f, 0f, 1f, 1f), color);
		}

		internal static void AddQuad(VertexHelper vh, Rect pos, Rect uv, Color32 color)
		{
			vh.Clear();
			vh.AddVert(new Vector3(pos.xMin, pos.yMin), color, new Vector2(uv.xMin, uv.yMin));
			vh.AddVert(new Vector3(pos.xMin, pos.yMax), color, new Vector2(uv.xMin, uv.yMax));
			vh.AddVert(new Vector3(pos.xMax, pos.yMax), color, new Vector2(uv.xMax, uv.yMax));
			vh.AddVert(new Vector3(pos.xMax, pos.yMin), color, new Vector2(uv.xMax, uv.yMin));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : new Rect();

		public virtual void SetNativeSize() { }

		// No frames are rendered between the ends of a fade here: the target colour is applied at once.
	}

	/// <summary>
	/// Empty in this stub, whereas Unity's MaskableGraphic is clipped by Mask and RectMask2D
	/// ancestors, so nothing is masked here.
	/// </summary>
	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;

		protected Text() { }

		public virtual string text
		{
			get { return m_Text; }
			set { if (m_Text != (value ?? "")) { m_Text = value ?? ""; SetVerticesDirty(); SetLayoutDirty(); } }
		}
		public Font font { get { return m_Font; } set { if (m_Font != value) { m_Font = value; SetAllDirty(); } } }
		public int fontSize { get { return m_FontSize; } set { if (m_FontSize != value) { m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } } }
		/// <summary>
		/// These are plain properties here, so unlike Unity's Text they mark nothing dirty when
		/// set.
		/// </summary>
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool resizeTextForBestFit { get; set; }

		// No glyphs are rasterized here, so text adds no geometry.
		protected override void OnPopulateMesh(VertexHelper toFill) { toFill.Clear(); }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

		[SerializeField] Sprite m_Sprite;
		[NonSerialized] Sprite m_OverrideSprite;
		[SerializeField] float m_FillAmount = 1f;

		protected Image() { }

		public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } } }
		public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { if (m_OverrideSprite != value) { m_OverrideSprite = value; SetAllDirty(); } } }
		/// <summary>
		/// These plain properties mark nothing dirty, unlike Unity's Image, whose setters redraw,
		/// so a change shows only after another setter or an enable marks the vertices.
		/// </summary>
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public int fillOrigin { get; set; }
		public float fillAmount { get { return m_FillAmount; } set { float v = Mathf.Clamp01(value); if (m_FillAmount != v) { m_FillAmount = v; SetVerticesDirty(); } } }
		public bool preserveAspect { get; set; }

		// Sprite pixels per UI unit: the sprite's density over the canvas reference density.
		public float pixelsPerUnit
		{
			get
			{
				float spritePpu = overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f;
				Canvas c = canvas;
				return spritePpu / (c != null ? c.referencePixelsPerUnit : 100f);
			}
		}

		public override void SetNativeSize()
		{
			if (overrideSprite == null || rectTransform == null) return;
			Vector2 size = overrideSprite.rect.size / pixelsPerUnit;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = size;
			SetAllDirty();
		}

		// A quad over the rect (narrowed to the sprite's aspect when preserveAspect), with the sprite's texture coordinates;
		// a horizontal or vertical fill cuts it to fillAmount.
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			Sprite s = overrideSprite;
			Rect r = GetPixelAdjustedRect();
			Rect uv = new Rect(0f, 0f, 1f, 1f);
			if (s != null)
			{
				Vector4 o = UnityEngine.Sprites.DataUtility.GetOuterUV(s);
				uv = Rect.MinMaxRect(o.x, o.y, o.z, o.w);
				if (preserveAspect && s.rect.height > 0f && r.height > 0f)
				{
					float spriteRatio = s.rect.width / s.rect.height, rectRatio = r.width / r.height;
					Vector2 piv = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f);
					if (spriteRatio > rectRatio) { float h = r.width / spriteRatio; r.y += (r.height - h) * piv.y; r.height = h; }
					else { float w = r.height * spriteRatio; r.x += (r.width - w) * piv.x; r.width = w; }
				}
			}
			// Sliced and tiled types and radial fills give one whole quad here, where Unity draws
			// nine-slice borders, repeated tiles and a pie-shaped cut.
			if (type == Type.Filled && fillMethod == FillMethod.Horizontal)
			{
				if (fillOrigin == 1) { r.xMin = r.xMax - r.width * m_FillAmount; uv.xMin = uv.xMax - uv.width * m_FillAmount; }
				else { r.width *= m_FillAmount; uv.width *= m_FillAmount; }
			}
			else if (type == Type.Filled && fillMethod == FillMethod.Vertical)
			{
				if (fillOrigin == 1) { r.yMin = r.yMax - r.height * m_FillAmount; uv.yMin = uv.yMax - uv.height * m_FillAmount; }
				else { r.height *= m_FillAmount; uv.height *= m_FillAmount; }
			}
			AddQuad(vh, r, uv, color);
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		protected RawImage() { }

		public Texture texture { get { return m_Texture; } set { if (m_Texture != value) { m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); } } }

		public override void SetNativeSize()
		{
			if (m_Texture == null || rectTransform == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
		}

		protected override void OnPopulateMesh(VertexHelper vh) { AddQuad(vh, GetPixelAdjustedRect(), m_UVRect, color); }
	}

	[ExecuteInEditMode]
	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		[NonSerialized] Graphic m_Graphic;
		protected Graphic graphic => m_Graphic ?? (m_Graphic = GetComponent<Graphic>());

		protected override void OnEnable() { base.OnEnable(); if (graphic != null) graphic.SetVerticesDirty(); }
		protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); base.OnDisable(); }

		public abstract void ModifyMesh(VertexHelper vh);
	}
}
