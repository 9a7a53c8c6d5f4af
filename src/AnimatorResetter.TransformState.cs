/*
 * Recursive snapshot of a transform hierarchy. For each node it keeps the local position, scale,
 * rotation and active flag, plus the SpriteRenderer sprite and the AnimatableSortingOrder sorting
 * layer where those components exist. The constructor captures each child into Substates by child
 * index, and Apply walks the same indexes. So the hierarchy must still have at least as many
 * children, in the same order, and children added later are left alone.
 */
using UnityEngine;

public partial class AnimatorResetter : MonoBehaviour
{
	private class TransformState
	{
		/// <summary>
		/// Skips only this node's own values, and its children are still applied.
		/// </summary>
		public bool SkipThis;

		private Vector3 Position;

		private Vector3 Scale;

		private Quaternion Rotation;

		private bool Enabled;

		/// <summary>
		/// Records that the component existed at capture, so a null sprite is restored as null too.
		/// </summary>
		private bool gotSprite;

		private Sprite UsedSprite;

		private bool gotOrder;

		private float Order;

		private TransformState[] Substates;

		public TransformState(Transform _trans)
		{
			Position = _trans.localPosition;
			Scale = _trans.localScale;
			Rotation = _trans.localRotation;
			Enabled = _trans.gameObject.activeSelf;
			SpriteRenderer spriteRenderer = _trans.GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				gotSprite = true;
				UsedSprite = spriteRenderer.sprite;
			}
			AnimatableSortingOrder sortingOrder = _trans.GetComponent<AnimatableSortingOrder>();
			if (sortingOrder != null)
			{
				gotOrder = true;
				Order = sortingOrder.sortingLayer;
			}
			Substates = new TransformState[_trans.childCount];
			for (int childIndex = Substates.Length - 1; childIndex >= 0; childIndex--)
			{
				Substates[childIndex] = new TransformState(_trans.GetChild(childIndex));
			}
		}

		public void Apply(Transform _tran)
		{
			if (!SkipThis)
			{
				_tran.localPosition = Position;
				_tran.localScale = Scale;
				_tran.localRotation = Rotation;
				_tran.gameObject.SetActive(Enabled);
				if (gotSprite)
				{
					SpriteRenderer spriteRenderer = _tran.GetComponent<SpriteRenderer>();
					// A SpriteRenderer removed since the capture is skipped, not re-added.
					if (spriteRenderer != null)
					{
						spriteRenderer.sprite = UsedSprite;
					}
				}
				if (gotOrder)
				{
					AnimatableSortingOrder sortingOrder = _tran.GetComponent<AnimatableSortingOrder>();
					if (sortingOrder != null)
					{
						sortingOrder.sortingLayer = Order;
					}
				}
			}
			for (int childIndex = Substates.Length - 1; childIndex >= 0; childIndex--)
			{
				Substates[childIndex].Apply(_tran.GetChild(childIndex));
			}
		}
	}
}
