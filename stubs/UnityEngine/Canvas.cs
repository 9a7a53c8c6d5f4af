// Stand-in for UnityEngine.Canvas, RenderMode, UIVertex and RectOffset (Unity is not on this machine): the canvas keeps its
// settings; ForceUpdateCanvases rebuilds the geometry of the UI graphics marked dirty.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the canvas settings as plain properties that change nothing by themselves, and
	/// ForceUpdateCanvases only raises willRenderCanvases for whatever has subscribed to it.
	/// </summary>
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public sealed class Canvas : Behaviour
	{
		public delegate void WillRenderCanvases();
		public static event WillRenderCanvases willRenderCanvases;

		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public float referencePixelsPerUnit { get; set; } = 100f;

		public static void ForceUpdateCanvases()
		{
			willRenderCanvases?.Invoke();
		}
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;

		public static UIVertex simpleVert => new UIVertex
		{
			position = Vector3.zero, color = new Color32(255, 255, 255, 255),
		};
	}

	[Serializable]
	public class RectOffset
	{
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal => left + right;
		public int vertical => top + bottom;
		public override string ToString() => string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom);
	}
}
