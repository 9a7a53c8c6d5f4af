// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity is not on this machine): hits the raycast-target graphics of its
// canvas whose rectangles contain the pointer's screen position.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public bool ignoreReversedGraphics { get; set; } = true;

		protected GraphicRaycaster() { }

		Canvas canvas => GetComponent<Canvas>();

		public override Camera eventCamera
		{
			get
			{
				Canvas c = canvas;
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}

		// Graphics later in drawing order (deeper in the hierarchy walk) come first.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas c = canvas;
			if (c == null) return;
			Camera cam = eventCamera;
			Graphic[] graphics = c.GetComponentsInChildren<Graphic>();
			var hits = new List<RaycastResult>();
			for (int depth = 0; depth < graphics.Length; depth++)
			{
				Graphic g = graphics[depth];
				if (!g.raycastTarget || !g.IsActive() || g.canvas != c || g.rectTransform == null) continue;
				// A point inside the rect is a hit here; Unity also asks the graphic's raycast
				// filters, such as masks and an Image's alpha threshold.
				if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
				if (ignoreReversedGraphics && cam != null && Vector3.Dot(cam.transform.forward, g.transform.forward) <= 0f) continue;
				float distance = cam == null ? 0f : Vector3.Dot(g.transform.forward, g.transform.position - cam.transform.position) / Vector3.Dot(g.transform.forward, cam.transform.forward);
				hits.Add(new RaycastResult
				{
					gameObject = g.gameObject, module = this, distance = distance, depth = depth, screenPosition = eventData.position,
					sortingLayer = c.sortingLayerID, sortingOrder = c.sortingOrder,
				});
			}
			hits.Sort((a, b) => b.depth.CompareTo(a.depth));
			for (int i = 0; i < hits.Count; i++)
			{
				RaycastResult h = hits[i];
				h.index = resultAppendList.Count;
				resultAppendList.Add(h);
			}
		}
	}
}
