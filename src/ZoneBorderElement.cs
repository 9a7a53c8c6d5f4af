/*
 * Base for pieces placed along a zone border. A subclass's Init dresses the piece for one of four
 * sides and returns a float size. Reset fills the hidden transform and sprite renderer references
 * in the editor, reusing a child renderer or adding one.
 */
using UnityEngine;
using Random = System.Random;

public abstract class ZoneBorderElement : MonoBehaviour
{
	[SerializeField, HideInInspector]
	protected	Transform		Trans;
	[SerializeField, HideInInspector]
	public 		SpriteRenderer	Renderer;
	public Arrange ArrangeType;
	public abstract float Init(Side _side);

	public enum Arrange
	{
		NotChanged = 0,
		Stretch = 1,
		Fit = 2,
	}
	
	/// <summary>
	/// Subclasses rely on these numbers, using their parity and the value 3.
	/// </summary>
	public enum Side
	{
		BackLeft = 0,
		BackRight = 1,
		FrontRight = 2,
		FrontLeft = 3,
	}
	
	protected virtual void Reset()
	{
		Trans		= transform;
		Renderer 	= GetComponentInChildren<SpriteRenderer>() ?? gameObject.AddComponent<SpriteRenderer>();
	}

	protected T Choose<T>(params T[] _values)
	{
		return _values.GetRandom();
	}
}
