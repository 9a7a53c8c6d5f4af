/*
 * Snapshot of one Animator layer: its current state's short name hash and normalized time.
 */
using UnityEngine;

public partial class AnimatorResetter : MonoBehaviour
{
	private class AnimatorLayerState
	{
		public int m_ShortNameHash;

		public float m_NormalizedTime;
	}
}
