/*
 * Stretches a UI rect over a box on the ground plane.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoneBorderPlaneScaled : ZoneBorderPlane
{
	public UnityEngine.UI.Image Img;

	public override void SetSize(Vector3 _min, Vector3 _max)
	{
		var rect = (RectTransform)this.transform;
		rect.position = _min;
		var delta = _max - _min;
		// Uses only the x and z extents; min (0,0,0) and max (4,1,2) give a size of (4,2).
		rect.sizeDelta = new Vector2(delta.x, delta.z);
	}
}
