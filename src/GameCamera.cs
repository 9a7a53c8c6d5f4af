using System;
using UnityEngine;

/// <summary>
/// The map camera. zoom is the current zoom level; a change is announced through OnZoom. preClick
/// runs when a press begins, before the press is taken as a click.
/// </summary>
public class GameCamera : MonoBehaviour {
	public delegate void EventHandler();

	public static GameCamera instance;

	/// <summary>
	/// The camera that the map is seen through.
	/// </summary>
	public static Camera CameraActive => instance.GetComponent<Camera>();

	public event EventHandler preClick;

	public static event Action<float> OnZoom;

	public float zoom { get; private set; }

	private void Awake() {
		instance = this;
	}

	/// <summary>
	/// Moves the camera so that it looks at the map object, and stops following.
	/// </summary>
	public void Show(MapObject _object) {
		followTarget = null;
		LookAt(_object.transform.position);
	}

	/// <summary>
	/// Keeps the camera looking at the target as it moves, until Show or Follow(null).
	/// </summary>
	public void Follow(Transform _target) {
		followTarget = _target;
	}

	private Transform followTarget;

	private void LateUpdate() {
		if (followTarget != null) {
			LookAt(followTarget.position);
		}
	}

	/// <summary>
	/// Shifts the camera along the ground so that its view centre (where its forward ray meets the
	/// ground plane y = 0) comes to the point.
	/// </summary>
	private void LookAt(Vector3 _point) {
		Vector3 forward = transform.forward;
		Vector3 centre = transform.position;
		if (Mathf.Abs(forward.y) > 0.0001f) {
			centre += forward * (-centre.y / forward.y);
		}
		transform.position += new Vector3(_point.x - centre.x, 0f, _point.z - centre.z);
	}

	private void Update() {
		if (Input.GetMouseButtonDown(0) && preClick != null) {
			preClick();
		}
	}

	public void Zoom(float _zoom) {
		zoom = _zoom;
		OnZoom.Execute(zoom);
	}
}
