/*
 * At Awake, shifts the object once by MaxOffset.RandomXYZ(-1, 1) and then removes this component.
 * The gizmo box of size twice MaxOffset shows that range.
 */
using UnityEngine;

public class RandomOffset : MonoBehaviour
{
	public Vector3 MaxOffset;

	void Awake ()
	{
		transform.position += MaxOffset.RandomXYZ(-1F, 1F);
		Destroy(this);
	}

	void OnDrawGizmosSelected ()
	{
		Gizmos.DrawWireCube(transform.position, MaxOffset * 2F);
	}
}
