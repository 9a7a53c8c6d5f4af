/*
 * Contract for a plane stretched between a minimum and a maximum corner.
 */
using UnityEngine;

public abstract class ZoneBorderPlane : MonoBehaviour
{
	public abstract void SetSize(Vector3 _min, Vector3 _max);
}
