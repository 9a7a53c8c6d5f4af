using UnityEngine;

/// <summary>
/// A flat (2D) part of a map object that always faces the camera; MapObject flips and scales it.
/// </summary>
public class Billboard : MonoBehaviour
{
	/// <summary>
	/// Turns `_trans` to the camera's rotation (with applyZero, to the zero rotation), half a turn round Y when revert,
	/// without roll when nullifyZ.
	/// </summary>
	public static void ApplyBillboardRotation(Transform _trans, Camera _camera, bool applyZero, bool revert, bool nullifyZ)
	{
		if (!applyZero && _camera == null)
		{
			return;
		}

		Vector3 euler = applyZero ? Vector3.zero : _camera.transform.rotation.eulerAngles;
		if (revert)
		{
			euler.y += 180f;
		}
		if (nullifyZ)
		{
			euler.z = 0f;
		}
		_trans.rotation = Quaternion.Euler(euler);
	}

	void LateUpdate()
	{
		Camera cam = Camera.main;
		if (cam != null)
		{
			transform.rotation = cam.transform.rotation;
		}
	}
}
