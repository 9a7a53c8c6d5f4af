using System.Collections;
using UnityEngine;

/// <summary>
/// Makes parts of an object hop: each JumpAnimation lifts its target by an offset and lets it fall back
/// along a parabola, again after a pause, for as long as it runs.
/// </summary>
public class AnimJumping : MonoBehaviour
{
	public float JumpHeight = 0.5f;
	/// <summary>
	/// The object jumps along its own up axis instead of the world's.
	/// </summary>
	public bool JumpInLocalSpace;

	[SerializeField] private float jumpTime = 0.4f;
	[SerializeField] private float jumpPause = 1f;

	/// <summary>
	/// The object's scale at rest, taken in Awake.
	/// </summary>
	protected Vector3 baseScale;

	protected virtual void Awake()
	{
		baseScale = transform.localScale;
	}

	protected virtual void OnEnable()
	{
		transform.localScale = baseScale;
	}

	protected IEnumerator JumpAnimation(Transform _target, Vector3 _offset)
	{
		Vector3 start = _target.localPosition;
		while (true)
		{
			for (float time = 0; time < jumpTime; time += Time.deltaTime)
			{
				float part = time / jumpTime;
				_target.localPosition = start + _offset * (4 * part * (1 - part));
				yield return null;
			}
			_target.localPosition = start;
			yield return new WaitForSeconds(jumpPause);
		}
	}
}
