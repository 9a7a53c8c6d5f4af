using UnityEngine;

public partial class AnimatorResetter : MonoBehaviour
{
	private class TransformState
	{
		public bool SkipThis;

		private Vector3 Position;

		private Vector3 Scale;

		private Quaternion Rotation;

		private bool Enabled;

		private bool gotRnd;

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
			SpriteRenderer component = _trans.GetComponent<SpriteRenderer>();
			if (component != null)
			{
				gotRnd = true;
				UsedSprite = component.sprite;
			}
			AnimatableSortingOrder component2 = _trans.GetComponent<AnimatableSortingOrder>();
			if (component2 != null)
			{
				gotOrder = true;
				Order = component2.sortingLayer;
			}
			Substates = new TransformState[_trans.childCount];
			for (int num = Substates.Length - 1; num >= 0; num--)
			{
				Substates[num] = new TransformState(_trans.GetChild(num));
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
				if (gotRnd)
				{
					SpriteRenderer component = _tran.GetComponent<SpriteRenderer>();
					if (component != null)
					{
						component.sprite = UsedSprite;
					}
				}
				if (gotOrder)
				{
					AnimatableSortingOrder component2 = _tran.GetComponent<AnimatableSortingOrder>();
					if (component2 != null)
					{
						component2.sortingLayer = Order;
					}
				}
			}
			for (int num = Substates.Length - 1; num >= 0; num--)
			{
				Substates[num].Apply(_tran.GetChild(num));
			}
		}
	}
}
