using UnityEngine;

/// <summary>
/// Where dropped resources go on the HUD.
/// </summary>
public static class DropContainer
{
	/// <summary>
	/// The screen point of a HUD element, through the HUD's camera.
	/// </summary>
	public static Vector3 GetScreenPoint(Transform _target)
	{
		return RectTransformUtility.WorldToScreenPoint(HUD.Camera, _target.position);
	}
}
