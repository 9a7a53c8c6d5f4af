/*
 * Holds bubbles shown as one group and scales itself with camera zoom, listening to zoom changes
 * only while enabled and applying the current zoom once at Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class BubbleGroup : MonoBehaviour {
	public Bubble[] bubbles;
	public void Hide(float _time = 0) {
		Bubbles.Hide(this, _time);
	}

	private void OnEnable() {
		GameCamera.OnZoom += UpdateScale;
	}

	private void OnDisable() {
		GameCamera.OnZoom -= UpdateScale;
	}

	private Transform trans;
	private void Awake() {
		trans = transform;
	}

	public List<T> GetBubbles<T>() where T : Bubble {
		List<T> l = new List<T>();
		for(int i = bubbles.Length - 1; i >= 0; --i) {
			T b = bubbles[i] as T;
			if(b != null) {
				l.Add(b);
			}
		}
		return l;
	}

	private void Start() {
		UpdateScale(GameCamera.instance.zoom);
	}
	
	private void UpdateScale(float _zoom) {
		// A zoom of 0 or below gives scale 0.8; a zoom of 1 gives 2.0.
		_zoom = 0.8f + 1.2f * Mathf.Max(0, _zoom);
		trans.localScale = new Vector3(_zoom, _zoom, _zoom);
	}
}
