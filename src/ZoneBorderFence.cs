/*
 * Turns a border segment into a fence piece for the given side and returns its spacing.
 */
using UnityEngine;

public class ZoneBorderFence : ZoneBorderElement
{
	public Sprite FenceFront;
	public Sprite FenceBack;
	
	public float Gap = 1.5f;
	
	public override float Init(Side _side)
	{
		// Sides 0 to 2 use the back sprite; only FrontLeft (3) uses the front one.
		Renderer.sprite = (int) _side < 3 ? FenceBack : FenceFront;
		Trans.localRotation = (int)_side % 2 == 0 ? Quaternion.Euler(0, 180, 0) : Quaternion.Euler(0, 90, 0);
		// Even sides turn 180 degrees and shift along x, odd sides turn 90 degrees and shift along
		// z; a Gap of 1.5 shifts by 0.75.
		Trans.localPosition = (int)_side % 2 == 0 ? new Vector3(Gap * 0.5f, 0, 0) : new Vector3(0, 0, Gap * 0.5f);
		return Gap;
	}
}
