/*
 * After each frame's updates, projects a followed world object through the main camera into
 * canvas-local coordinates and moves the menu there, so the menu tracks the object.
 */
using UnityEngine;

public class TestFloatingUI : MonoBehaviour
{
	public RectTransform canvasRectT;
	public RectTransform menu;
	public Transform objectToFollow;

	private void LateUpdate()
	{
		Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, objectToFollow.position);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectT, screenPoint, HUD.Camera, out screenPoint);
		menu.anchoredPosition = screenPoint;
	}
}
