using UnityEngine;

/// <summary>
/// A bubble that can be tapped on the map: the tap runs onClick; a bubble without one passes the tap to the
/// map object that it shows over (a drop bubble claims the drop as a tap on its producer does).
/// </summary>
public class BubbleButton : Bubble, IClickable {
	public System.Action onClick;

	public virtual void OnTap() {
		if (onClick != null) {
			onClick();
			return;
		}
		MapObject target = GetComponentInParent<MapObject>();
		if (target != null) {
			target.OnTap();
		}
	}
}
