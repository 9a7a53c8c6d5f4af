/*
 * Points the game camera at the current targets, applies the zoom and completes at once. Entity
 * targets come first. If there are none, the first UI target is used only when it is a world
 * object and not a RectTransform. With no usable target, the stage just completes.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary> Двигает камеру к цели </summary>
public class TutorialActionCameraMove : TutorialAction {
	public new const string Name = "Camera/Move";
	public new const string Description = "Двигает камеру к цели.";

	public GameCamera.ZoomLevel Zoom = GameCamera.ZoomLevel.Normal;
	public bool Follow;
	public bool ShowAll;

	protected override void Begin() {
		if (Owner.Targets.Count > 0) {
			if (!Follow) {
				var pos = Vector3.zero;
				// With ShowAll the camera centres on the average of all targets, each shifted by
				// its map object's centre offset. For example, x=0 and x=4 with no offset give
				// x=2. Without ShowAll only the first target is used.
				var showCount = ShowAll ? Owner.Targets.Count : 1;
				for (int i = 0; i < showCount; i++) {
					var t = Owner.Targets[i];
					var mapData = t.GetData<ComponentMapObjectData>();
					var mapObject = mapData != null ? mapData.mapObject : null;
					pos += t.ViewObjectWorldPosition + (mapObject != null ? GameCamera.instance.GetCenterOffset(mapObject) : Vector3.zero);
				}
				pos /= showCount;
				GameCamera.instance.Show(pos);
			} else if (Owner.Targets.Count == 1) {
				GameCamera.instance.Follow(Owner.Targets[0].ViewObjectTransform);
			} else {
				var transforms = new Transform[Owner.Targets.Count];
				for (int i = Owner.Targets.Count - 1; i >= 0; i--) {
					transforms[i] = Owner.Targets[i].ViewObjectTransform;
				}
				GameCamera.instance.Follow(transforms);
			}
			GameCamera.instance.Zoom(Zoom);
			Complete();
		} else if (Owner.UITargets.Count > 0 && !(Owner.UITargets[0].transform is RectTransform)) {
			if (!Follow) {
				GameCamera.instance.Show(Owner.UITargets[0].transform.position);
			} else {
				GameCamera.instance.Follow(Owner.UITargets[0].transform);
			}
			GameCamera.instance.Zoom(Zoom);
			Complete();
		} else {
			Complete();
		}
	}
}
