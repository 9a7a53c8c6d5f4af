/*
 * Static material lookup from a serialized array, indexed by MaterialType cast to byte, through
 * the most recently constructed instance.
 */
using UnityEngine;

public class Materials : MonoBehaviour
{
	public Materials ()
	{
		instance = this;
	}

	private static Materials instance;

	[SerializeField]
	private Material[] list = new Material[0];

	public static Material Get (MaterialType _type)
	{
		return instance.list.Get((byte)_type);
	}
}
