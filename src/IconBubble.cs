/*
 * A button that shows a sprite on whichever renderer is assigned; Confirm taps through OnTap to
 * the stored callback.
 */
using UnityEngine;

public class IconBubble : BubbleButton {
	[SerializeField]
	SpriteRenderer icon = null;
	[SerializeField]
	UnityEngine.UI.Image iconGui = null;

	public void Set( UnityEngine.Sprite _icon, System.Action _onConfirm) {
		if(icon != null) {
			icon.sprite = _icon;
		}
		if(iconGui != null) {
			iconGui.sprite = _icon;
		}

		onClick = _onConfirm;
	}

	public void Confirm() {
		OnTap();
	}

	/// <summary>
	/// Turns the bubble by minus the angle and the icon by plus the angle so the two cancel out;
	/// nothing happens when they share one transform.
	/// </summary>
	public override void SetRotation(float _angleDegrees) {
		var iconTransform = icon != null ? icon.transform : iconGui.transform;
		if(transform != iconTransform) {
			transform.localRotation = Quaternion.Euler( 0, 0, -_angleDegrees );
			iconTransform.localRotation = Quaternion.Euler( 0,0, +_angleDegrees );
		}
	}
}
