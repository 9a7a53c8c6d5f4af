/*
 * Base bubble holding its owning group; SetRotation does nothing unless overridden.
 */
using UnityEngine;

public class Bubble : MonoBehaviour
{
	public BubbleGroup Owner { get; set; }
	public virtual void SetRotation(float _angleDegrees)
	{

	}
}
