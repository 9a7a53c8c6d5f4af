using UnityEngine;

/// <summary>
/// A flat (2D) part of a map object that always faces the camera; MapObject flips and scales it.
/// </summary>
public class Billboard : MonoBehaviour
{
	void LateUpdate()
	{
		Camera cam = Camera.main;
		if (cam != null)
		{
			transform.rotation = cam.transform.rotation;
		}
	}
}
