/*
 * Holds one saved Animator parameter, and m_Type selects which of the value fields is in use.
 */
using UnityEngine;

public partial class AnimatorResetter : MonoBehaviour
{
	private class AnimatorParameterValue
	{
		public AnimatorControllerParameterType m_Type;

		public float m_Float;

		public bool m_Bool;

		public int m_Int;
	}
}
