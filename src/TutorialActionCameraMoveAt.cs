/*
 * Stops any camera follow, then moves the camera in a straight line to a fixed point over about
 * Duration seconds.
 */
using System.Collections;
using UnityEngine;
using Mimenia.SDK.Tutorial;

public class TutorialActionCameraMoveAt : TutorialAction {
	public new const string Name = "Camera/MoveAt";

	public Vector3 CameraTransformPosition;
	public float Duration;

	protected override void Begin() {
		GameCamera.instance.StopFollow();
		StartCoroutine(Mover());
	}

	protected override void End() {
		StopAllCoroutines();
	}

	private IEnumerator Mover() {
		var trans = GameCamera.instance.transform;
		var startPos = trans.position;
		var progress = 0f;
		// The loop ends once the squared distance is at most 0.25, that is within 0.5 units. After
		// one more frame, MoveTo snaps to the exact point before the stage completes.
		do {
			progress = Mathf.Min(progress + Time.deltaTime / Duration, 1);
			GameCamera.instance.MoveTo(Vector3.Lerp(startPos, CameraTransformPosition, progress));
			yield return null;
		} while ((trans.position - CameraTransformPosition).sqrMagnitude > 0.25f);
		yield return null;
		GameCamera.instance.MoveTo(CameraTransformPosition);
		Complete();
	}
}
