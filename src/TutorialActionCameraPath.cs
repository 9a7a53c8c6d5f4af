/*
 * Flies the camera along a smoothed curve through the configured points, then completes. With no
 * points it completes at once.
 */
using System.Collections;
using UnityEngine;
using Mimenia.SDK.Tutorial;

public class TutorialActionCameraPath : TutorialAction {
	public new const string Name = "Camera/Path";

	[SerializeField]
	private PathElement[] path = new PathElement[0];

	[System.Serializable]
	private class PathElement {
		[VectorPositioner]
		public Vector3 Position;
		public float Time = 1;
	}

	protected override void Begin() {
		if (path.Length == 0) {
			Complete();
			return;
		}
		StartCoroutine(PathRoutine());
	}

	protected override void End() {
		StopAllCoroutines();
	}

	private IEnumerator PathRoutine() {
		float totalTime = 0;
		var tempPath = new Vector3[path.Length];
		for (int i = tempPath.Length - 1; i >= 0; i--) {
			tempPath[i] = path[i].Position;
			totalTime += path[i].Time;
		}
		tempPath = iTween.PreparePath(tempPath);

		// Progress runs from 0 to 1 at one over the summed Time values, so times of 1, 2 and 1
		// give a four-second flight. Each Time value only adds to the total and does not pace its
		// own segment.
		float timestep = 1f / totalTime;
		var p = 0f;
		while (p < 1) {
			GameCamera.instance.ShowInstant(iTween.Interp(tempPath, p));
			p += Time.deltaTime * timestep;
			yield return null;
		}

		Complete();
	}
}
