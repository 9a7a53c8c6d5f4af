// Stand-in for Unity's rendering holders (Unity is not on this machine): Renderer, SpriteRenderer, MeshRenderer, MeshFilter,
// Mesh, Material, Shader, Texture, Texture2D, Sprite, SortingLayer, LineRenderer, Gizmos, UnityEngine.Rendering.SortingGroup
// and UnityEngine.Sprites. Nothing is drawn: each keeps what the code sets and computes what it reads from that.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SpritePackingMode { Tight = 0, Rectangle = 1 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Renderer : Component
	{
		bool m_Enabled = true;
		int m_SortingOrder, m_SortingLayerID;
		Material[] m_Materials = new Material[0];
		bool m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}

		// Reading material(s) gives this renderer its own copies of the shared materials, once, as in Unity.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = true; }
		}

		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
		}

		internal virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.zero);

		// World-space box around the local bounds' eight corners.
		public Bounds bounds
		{
			get
			{
				Bounds local = localBounds;
				Transform t = transform;
				if (t == null) return local;
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
				return world;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		Sprite m_Sprite;
		Color m_Color = Color.white;
		Vector2 m_Size;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; if (value != null) m_Size = value.bounds.size; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public Vector2 size { get { return m_Size; } set { m_Size = value; } }
		internal override Bounds localBounds => m_Sprite != null ? m_Sprite.bounds : base.localBounds;
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds localBounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.localBounds;
			}
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];

		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public Color startColor { get; set; } = Color.white;
		public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, Math.Max(0, value)); } }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		internal override Bounds localBounds
		{
			get
			{
				if (m_Positions.Length == 0) return base.localBounds;
				Transform t = transform;
				Func<Vector3, Vector3> local = p => useWorldSpace && t != null ? t.InverseTransformPoint(p) : p;
				Bounds b = new Bounds(local(m_Positions[0]), Vector3.zero);
				for (int i = 1; i < m_Positions.Length; i++) b.Encapsulate(local(m_Positions[i]));
				return b;
			}
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_Instanced;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }

		// Reading mesh gives this filter its own copy of the shared mesh, once, as in Unity.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) { m_Mesh = new Mesh(); m_Instanced = true; }
				else if (!m_Instanced) { m_Mesh = m_Mesh.Copy(); m_Instanced = true; }
				return m_Mesh;
			}
			set { m_Mesh = value; m_Instanced = true; }
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Vector2[] m_UV2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		Bounds m_Bounds;

		public Mesh() { name = ""; }

		internal Mesh Copy()
		{
			Mesh m = new Mesh
			{
				m_Vertices = (Vector3[])m_Vertices.Clone(), m_Normals = (Vector3[])m_Normals.Clone(), m_UV = (Vector2[])m_UV.Clone(),
				m_UV2 = (Vector2[])m_UV2.Clone(), m_Colors = (Color[])m_Colors.Clone(), m_Bounds = m_Bounds,
			};
			m.m_SubMeshes = m_SubMeshes.ConvertAll(s => (int[])s.Clone());
			m.name = name + " Instance";
			return m;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
		}
		/// <summary>
		/// Arrays of any length are kept here, while Unity logs an error when a uv or colors array
		/// does not match the vertex count.
		/// </summary>
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; } }
		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		// All sub-meshes' indices, one after another.
		public int[] triangles
		{
			get { var all = new List<int>(); foreach (int[] s in m_SubMeshes) all.AddRange(s); return all.ToArray(); }
			// Bounds are left as they were here, while Unity also recalculates the bounding volume
			// when triangles are assigned.
			set { m_SubMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] }; }
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
				if (value >= 0 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
			}
		}

		public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
		public void SetUVs(int channel, List<Vector2> uvs)
		{
			// Only channels 0 and 1 are stored here, and other channels are dropped without a
			// word, while Unity keeps UV channels up to 7.
			if (channel == 0) m_UV = uvs.ToArray();
			else if (channel == 1) m_UV2 = uvs.ToArray();
		}
		public void SetTriangles(int[] triangles, int submesh) { SetTriangles(triangles, submesh, true); }
		public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh, true); }
		public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count)
				throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
			// Indices are stored without checking them against the vertex count, while Unity
			// reports an error when an index points past the last vertex.
			m_SubMeshes[submesh] = (int[])triangles.Clone();
			if (calculateBounds) RecalculateBounds();
		}

		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0]; m_UV2 = new Vector2[0]; m_Colors = new Color[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			m_Bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
			m_Bounds = b;
		}

		// Each vertex normal is the normalized sum of the face normals of the triangles that use it.
		public void RecalculateNormals()
		{
			var n = new Vector3[m_Vertices.Length];
			foreach (int[] tris in m_SubMeshes)
				for (int i = 0; i + 2 < tris.Length; i += 3)
				{
					Vector3 a = m_Vertices[tris[i]], b = m_Vertices[tris[i + 1]], c = m_Vertices[tris[i + 2]];
					Vector3 face = Vector3.Cross(b - a, c - a);
					n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_PropertyIDs = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		public static int PropertyToID(string name)
		{
			if (!s_PropertyIDs.TryGetValue(name, out int id)) s_PropertyIDs[name] = id = s_PropertyIDs.Count + 1;
			return id;
		}

		public static Shader Find(string name)
		{
			// An unknown name gives a new shader here, while Unity's Shader.Find returns null when
			// no shader has that name.
			if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		// One entry per named property; a list of plain entries, so Instantiate copies them.
		[Serializable]
		class Property
		{
			public int id;
			public Color color;
			public Vector2 offset;
		}

		readonly List<Property> m_Properties = new List<Property>();
		static readonly int s_Color = Shader.PropertyToID("_Color");

		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (Property p in source.m_Properties)
				m_Properties.Add(new Property { id = p.id, color = p.color, offset = p.offset });
		}

		Property Get(int id)
		{
			Property p = m_Properties.Find(e => e.id == id);
			if (p == null) m_Properties.Add(p = new Property { id = id });
			return p;
		}

		public Shader shader { get; set; }

		public Color color { get { return m_Properties.Find(e => e.id == s_Color)?.color ?? Color.white; } set { Get(s_Color).color = value; } }

		public void SetTextureOffset(string name, Vector2 value) { Get(Shader.PropertyToID(name)).offset = value; }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width; m_Height = height; format = textureFormat; name = "";
			m_Pixels = new Color[Math.Max(0, width * height)];
		}

		public TextureFormat format { get; private set; }

		/// <summary>
		/// Does nothing here, while Unity uploads the texture's changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public bool Resize(int width, int height)
		{
			m_Width = width; m_Height = height;
			m_Pixels = new Color[Math.Max(0, width * height)];
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;
		float m_PixelsPerUnit = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

		// pivot is given relative to the rect (0..1); the sprite keeps it in pixels, as Sprite.pivot reports.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
			=> new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = Vector2.Scale(pivot, rect.size), m_PixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };

		public Texture2D texture => m_Texture;
		public Rect rect => m_Rect;
		public Vector2 pivot => m_Pivot;
		public float pixelsPerUnit => m_PixelsPerUnit;
		public bool packed { get; internal set; }
		public SpritePackingMode packingMode { get; internal set; } = SpritePackingMode.Rectangle;
		public Vector4 border { get; internal set; }

		public Bounds bounds
		{
			get
			{
				Vector2 size = m_Rect.size / m_PixelsPerUnit, center = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
				return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
			}
		}

		// A full-rect quad: corners in local units around the pivot, with the matching texture coordinates.
		public Vector2[] vertices
		{
			// Unity's Sprite.Create defaults to a tight mesh that follows the opaque pixels, so
			// its vertices can differ from this quad.
			get
			{
				Vector2 min = -m_Pivot / m_PixelsPerUnit, max = (m_Rect.size - m_Pivot) / m_PixelsPerUnit;
				return new[] { new Vector2(min.x, max.y), new Vector2(max.x, max.y), new Vector2(max.x, min.y), new Vector2(min.x, min.y) };
			}
		}
		public Vector2[] uv
		{
			get
			{
				float w = m_Texture != null && m_Texture.width > 0 ? m_Texture.width : m_Rect.width, h = m_Texture != null && m_Texture.height > 0 ? m_Texture.height : m_Rect.height;
				float x0 = m_Rect.xMin / w, x1 = m_Rect.xMax / w, y0 = m_Rect.yMin / h, y1 = m_Rect.yMax / h;
				return new[] { new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0), new Vector2(x0, y0) };
			}
		}
		public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 3, 0 };
	}

	// Sorting layers by name; "Default" is 0 and other names get their own ids as they are first named.
	public struct SortingLayer
	{
		static readonly List<string> s_Names = new List<string> { "Default" };

		public static int NameToID(string name)
		{
			int i = s_Names.IndexOf(name);
			if (i < 0) { s_Names.Add(name); i = s_Names.Count - 1; }
			return i;
		}
	}

	// Gizmos are drawn only in the editor's scene view, which does not exist here: colour and matrix are kept, draws go nowhere.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

namespace UnityEngine.Rendering
{
	public sealed class SortingGroup : Behaviour
	{
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
	}
}

namespace UnityEngine.Sprites
{
	public sealed class DataUtility
	{
		// The sprite's rectangle in its texture, as UV coordinates (xMin, yMin, xMax, yMax).
		public static Vector4 GetOuterUV(Sprite sprite)
		{
			Vector2[] uv = sprite.uv;
			return new Vector4(uv[3].x, uv[3].y, uv[1].x, uv[1].y);
		}
	}
}
