// Stand-in for UnityEngine.UI's layout (Unity is not on this machine): LayoutGroup, GridLayoutGroup (lays its active
// children out in fixed cells) and LayoutRebuilder.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
	public interface ILayoutGroup : ILayoutController { }

	public abstract class LayoutGroup : UIBehaviour, ILayoutGroup
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();

		protected RectTransform rectTransform => transform as RectTransform;

		protected List<RectTransform> rectChildren
		{
			get
			{
				var list = new List<RectTransform>();
				// Only active children count here, while Unity's LayoutGroup also skips any child
				// whose ILayoutIgnorer, such as a LayoutElement, sets ignoreLayout.
				for (int i = 0; i < transform.childCount; i++)
					if (transform.GetChild(i) is RectTransform rt && rt.gameObject.activeInHierarchy) list.Add(rt);
				return list;
			}
		}

		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();

		protected override void OnEnable() { base.OnEnable(); SetDirty(); }
		protected void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }

		// Places a child with its top-left corner at (x, y) from the parent's top-left, at the given size.
		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null) return;
			rect.anchorMin = new Vector2(0f, 1f);
			rect.anchorMax = new Vector2(0f, 1f);
			Vector2 sd = rect.sizeDelta;
			sd[axis] = size;
			rect.sizeDelta = sd;
			Vector2 ap = rect.anchoredPosition;
			ap[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
			rect.anchoredPosition = ap;
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

		[SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] Vector2 m_Spacing = Vector2.zero;
		[SerializeField] Constraint m_Constraint;
		[SerializeField] int m_ConstraintCount = 2;
		[SerializeField] Corner m_StartCorner;
		[SerializeField] Axis m_StartAxis;

		protected GridLayoutGroup() { }

		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; SetDirty(); } }

		public override void SetLayoutHorizontal() { Arrange(0); }
		public override void SetLayoutVertical() { Arrange(1); }

		// Cells fill along the start axis from the start corner; the count per line comes from the constraint or the rect.
		void Arrange(int axis)
		{
			List<RectTransform> children = rectChildren;
			Rect r = rectTransform != null ? rectTransform.rect : new Rect();
			int columns, rows;
			if (m_Constraint == Constraint.FixedColumnCount) { columns = m_ConstraintCount; rows = Mathf.CeilToInt(children.Count / (float)columns); }
			else if (m_Constraint == Constraint.FixedRowCount) { rows = m_ConstraintCount; columns = Mathf.CeilToInt(children.Count / (float)rows); }
			else
			{
				columns = m_CellSize.x + m_Spacing.x <= 0f ? int.MaxValue : Math.Max(1, Mathf.FloorToInt((r.width - m_Padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
				rows = m_CellSize.y + m_Spacing.y <= 0f ? int.MaxValue : Math.Max(1, Mathf.FloorToInt((r.height - m_Padding.vertical + m_Spacing.y + 0.001f) / (m_CellSize.y + m_Spacing.y)));
			}
			int perLine = m_StartAxis == Axis.Horizontal ? Math.Max(1, Math.Min(columns, children.Count)) : Math.Max(1, Math.Min(rows, children.Count));
			for (int i = 0; i < children.Count; i++)
			{
				int x = m_StartAxis == Axis.Horizontal ? i % perLine : i / perLine;
				int y = m_StartAxis == Axis.Horizontal ? i / perLine : i % perLine;
				int usedX = m_StartAxis == Axis.Horizontal ? perLine : Mathf.CeilToInt(children.Count / (float)perLine);
				int usedY = m_StartAxis == Axis.Horizontal ? Mathf.CeilToInt(children.Count / (float)perLine) : perLine;
				if ((int)m_StartCorner % 2 == 1) x = usedX - 1 - x;
				if ((int)m_StartCorner / 2 == 1) y = usedY - 1 - y;
				if (axis == 0) SetChildAlongAxis(children[i], 0, m_Padding.left + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
				else SetChildAlongAxis(children[i], 1, m_Padding.top + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
			}
		}
	}

	public static class LayoutRebuilder
	{
		static readonly HashSet<RectTransform> s_Dirty = new HashSet<RectTransform>();
		/// <summary>
		/// Unity's canvas update runs all layout before any graphic rebuild; here this hook and
		/// Graphic's each join willRenderCanvases when their class is first used, so their order
		/// follows that.
		/// </summary>
		static LayoutRebuilder() { Canvas.willRenderCanvases += () => { var list = new List<RectTransform>(s_Dirty); s_Dirty.Clear(); foreach (var rt in list) if (rt != null) ForceRebuildLayoutImmediate(rt); }; }

		public static void MarkLayoutForRebuild(RectTransform rect) { if (rect != null) s_Dirty.Add(rect); }

		// Runs the layout groups of the rect and its children, parents before children: widths first, then heights.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null) return;
			s_Dirty.Remove(layoutRoot);
			// Only the set passes run here; Unity first has each ILayoutElement compute its sizes,
			// children before parents, ahead of each axis.
			foreach (ILayoutController c in layoutRoot.GetComponentsInChildren<ILayoutController>()) c.SetLayoutHorizontal();
			foreach (ILayoutController c in layoutRoot.GetComponentsInChildren<ILayoutController>()) c.SetLayoutVertical();
		}
	}
}
