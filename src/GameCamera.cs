using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;
using Input = Mimenia.SDK.Input;

/// <summary>
/// The map camera. zoom is the current zoom level; a change is announced through OnZoom. preClick
/// runs when a press begins, before the press is taken as a click.
/// </summary>
public class GameCamera : MonoBehaviour {
	public delegate void EventHandler();

	public delegate void DragHandler(ref Transform _draggedObject);

	[Flags]
	public enum Restrictions { None = 0, Clicks = 1, Everything = ~0 }

	public static GameCamera instance;

	/// <summary>
	/// The camera that the map is seen through.
	/// </summary>
	public static Camera CameraActive => instance.GetComponent<Camera>();

	public event EventHandler preClick;

	/// <summary>
	/// A press released without a drag: the clickable object under it, or null on empty ground.
	/// </summary>
	public static event Action<Transform> OnClick;

	/// <summary>
	/// A press released without a drag on empty ground (nothing clickable under it).
	/// </summary>
	public static event Action OnEmptyClick;

	/// <summary>
	/// Every frame of a drag; a handler that takes the drag sets the object, and later handlers see it taken.
	/// </summary>
	public event DragHandler onTryObjectDrag;

	public event EventHandler onDragEnd;

	/// <summary>
	/// The dragged map object moved on to another grid cell.
	/// </summary>
	public event Func<bool> onDragCellProgress;

	private Vector3 dragCell;

	private static Restrictions restrictions;

	/// <summary>
	/// The input kinds blocked now (the tutorials block and allow them).
	/// </summary>
	public static Restrictions GetRestrictions() {
		return restrictions;
	}

	/// <summary>
	/// What an owner (a tutorial or one of its stages) lets through: the input kinds, and the
	/// entities and objects that stay usable whatever is restricted.
	/// </summary>
	private class Allowance {
		public Restrictions Permitted;
		public List<EntityBase> Entities = new List<EntityBase>();
		public List<GameObject> Objects = new List<GameObject>();
	}

	private static readonly Dictionary<UnityEngine.Object, Restrictions> blocks = new Dictionary<UnityEngine.Object, Restrictions>();

	private static readonly Dictionary<UnityEngine.Object, Allowance> allowances = new Dictionary<UnityEngine.Object, Allowance>();

	/// <summary>
	/// Blocks these input kinds until the owner unblocks them.
	/// </summary>
	public static void Block(UnityEngine.Object _owner, Restrictions _restrictions) {
		blocks[_owner] = _restrictions;
		UpdateRestrictions();
	}

	public static void Unblock(UnityEngine.Object _owner) {
		if (blocks.Remove(_owner)) {
			UpdateRestrictions();
		}
	}

	/// <summary>
	/// Until the owner disallows again, only the permitted input kinds and the given entities and
	/// objects are let through. The lists are kept as given, so UpdateRestrictions sees their changes.
	/// </summary>
	public static void Allow(UnityEngine.Object _owner, Restrictions restrictions = Restrictions.None, EntityBase _entity = null, GameObject window = null) {
		Allow(_owner, restrictions, _entity != null ? new List<EntityBase> { _entity } : null, window != null ? new List<GameObject> { window } : null);
	}

	public static void Allow(UnityEngine.Object _owner, Restrictions restrictions, GameObject[] _exceptions) {
		Allow(_owner, restrictions, null, new List<GameObject>(_exceptions));
	}

	public static void Allow(UnityEngine.Object _owner, Restrictions _restrictions, List<EntityBase> _entities, List<GameObject> _objects) {
		var allowance = new Allowance { Permitted = _restrictions };
		if (_entities != null) {
			allowance.Entities = _entities;
		}
		if (_objects != null) {
			allowance.Objects = _objects;
		}
		allowances[_owner] = allowance;
		UpdateRestrictions();
	}

	public static void Disallow(UnityEngine.Object _owner) {
		if (allowances.Remove(_owner)) {
			UpdateRestrictions();
		}
	}

	/// <summary>
	/// Works out the restrictions again from the blocks and allowances held now.
	/// </summary>
	public static void UpdateRestrictions() {
		Restrictions result = Restrictions.None;
		foreach (var block in blocks.Values) {
			result |= block;
		}
		foreach (var allowance in allowances.Values) {
			result |= Restrictions.Everything & ~allowance.Permitted;
		}
		restrictions = result;
	}

	public Camera camera => GetComponent<Camera>();

	/// <summary>
	/// The point of the map (the ground plane y = 0) under the screen point; under the mouse without one.
	/// </summary>
	public Vector3 ScreenPointToNavCoord() {
		return ScreenPointToNavCoord(Input.mousePosition);
	}

	public Vector3 ScreenPointToNavCoord(Vector2 _screenPoint) {
		Ray ray = camera.ScreenPointToRay(_screenPoint);
		float distance;
		new Plane(Vector3.up, Vector3.zero).Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	public static event Action<float> OnZoom;

	public float zoom { get; private set; }

	private void Awake() {
		instance = this;
		startPosition = transform.position;
	}

	private Vector3 startPosition;

	/// <summary>
	/// Puts the camera back at the view that the scene started with, following nothing (a replay
	/// restarts it so that its recorded input meets the same view).
	/// </summary>
	public IEnumerator Start() {
		StopFollow();
		MoveTo(startPosition);
		yield break;
	}

	/// <summary>
	/// Moves the camera so that it looks at the map object, and stops following.
	/// </summary>
	public void Show(MapObject _object) {
		Show(_object.transform.position);
	}

	public void ShowObject(Transform _object) {
		Show(_object.position);
	}

	/// <summary>
	/// The entity (with a view on the map) closest to the point the camera looks at, or null.
	/// </summary>
	public T FindNearest<T>(List<T> _entities) where T : EntityBase {
		Vector3 centre = GetPivot();
		T nearest = null;
		float best = float.MaxValue;
		foreach (var e in _entities) {
			if (e.ViewObjectTransform == null) continue;
			Vector3 d = e.ViewObjectTransform.position - centre;
			float dist = d.x * d.x + d.z * d.z;
			if (dist < best) {
				best = dist;
				nearest = e;
			}
		}
		return nearest;
	}

	public void Show(Vector3 _point) {
		StopFollow();
		LookAt(_point);
	}

	/// <summary>
	/// Looks at the point at once, keeping whatever it follows.
	/// </summary>
	public void ShowInstant(Vector3 _point) {
		LookAt(_point);
	}

	/// <summary>
	/// Keeps the camera looking at the target as it moves, until Show, StopFollow or Follow(null).
	/// </summary>
	public void Follow(Transform _target) {
		followTargets = _target != null ? new[] { _target } : new Transform[0];
	}

	/// <summary>
	/// Keeps the camera looking at the middle of the targets.
	/// </summary>
	public void Follow(Transform[] _targets) {
		followTargets = _targets;
	}

	public void StopFollow() {
		followTargets = new Transform[0];
	}

	/// <summary>
	/// What the camera follows now.
	/// </summary>
	public static IList<Transform> CurrentZoomTargets => instance.followTargets;

	private Transform[] followTargets = new Transform[0];

	private void LateUpdate() {
		Vector3 sum = Vector3.zero;
		int count = 0;
		foreach (Transform target in followTargets) {
			if (target != null) {
				sum += target.position;
				count++;
			}
		}
		if (count > 0) {
			LookAt(sum / count);
		}
	}

	/// <summary>
	/// Puts the camera itself at the position.
	/// </summary>
	public void MoveTo(Vector3 _position) {
		transform.position = _position;
	}

	/// <summary>
	/// The view centre: where the camera's forward ray meets the ground plane y = 0.
	/// </summary>
	public Vector3 GetPivot() {
		Vector3 forward = transform.forward;
		Vector3 centre = transform.position;
		if (Mathf.Abs(forward.y) > 0.0001f) {
			centre += forward * (-centre.y / forward.y);
		}
		return centre;
	}

	/// <summary>
	/// From the object's position to the middle of its box on the ground.
	/// </summary>
	public Vector3 GetCenterOffset(MapObject _object) {
		Vector3 offset = _object.BoundingBox.center - _object.transform.position;
		offset.y = 0f;
		return offset;
	}

	/// <summary>
	/// Shifts the camera along the ground so that its view centre comes to the point.
	/// </summary>
	private void LookAt(Vector3 _point) {
		Vector3 centre = GetPivot();
		transform.position += new Vector3(_point.x - centre.x, 0f, _point.z - centre.z);
	}

	private const float DragThreshold = 10f;

	/// <summary>
	/// Seconds that a press held still takes to become a long press.
	/// </summary>
	public float LongPressTime = 0.6f;

	private Vector3 pressPosition, dragPosition;

	private bool dragging, longPressed;

	private float pressTime;

	/// <summary>
	/// Reads the game's input (which a replay feeds): a press released without a drag is a click, and the
	/// clickable under it gets the tap; a press held still is a long press on the map object under it.
	/// </summary>
	private void Update() {
		if (Input.GetMouseButtonDown(0)) {
			pressPosition = dragPosition = Input.mousePosition;
			dragging = longPressed = false;
			pressTime = 0f;
			if (preClick != null) {
				preClick();
			}
		} else if (Input.GetMouseButtonUp(0)) {
			if (dragging) {
				dragging = false;
				if (onDragEnd != null) {
					onDragEnd();
				}
			} else if (!longPressed) {
				RaycastHit hit;
				// Walkers stand on the clickers' layer (roads and paths are built through them); a click hits them too.
				Transform clicked = Physics.Raycast(camera.MouseRay(), out hit, 500, LayersManager.clickable | 1 << LayersManager.clickerLayer) ? hit.transform : null;
				OnClick.Execute(clicked);
				if (clicked == null) {
					OnEmptyClick.Execute();
				}
				IClickable tapped = Hit<IClickable>();
				if (tapped != null) {
					tapped.OnTap();
				}
			}
		} else if (Input.GetMouseButton(0)) {
			dragging |= Vector3.Distance(pressPosition, Input.mousePosition) > DragThreshold;
			pressTime += Time.deltaTime;
			if (!dragging && !longPressed && pressTime >= LongPressTime) {
				longPressed = true;
				MapObject pressed = Hit<MapObject>();
				if (pressed != null) {
					pressed.OnLongPress();
				}
			}
			Transform dragged = null;
			if (dragging && onTryObjectDrag != null) {
				onTryObjectDrag(ref dragged);
			}
			// A drag that no object takes moves the camera with the finger (the ground under it stays under it), unless
			// the restrictions hold the camera.
			if (dragging && dragged == null && (restrictions & ~Restrictions.Clicks) == 0) {
				StopFollow();
				Vector3 shift = ScreenPointToNavCoord(dragPosition) - ScreenPointToNavCoord();
				transform.position += new Vector3(shift.x, 0f, shift.z);
			}
			if (dragging) {
				dragPosition = Input.mousePosition;
			}
			MapObject moved = dragging && Map.instance != null ? Map.instance.CurrenltyDragged : null;
			if (moved != null && moved.transform.position != dragCell) {
				dragCell = moved.transform.position;
				if (onDragCellProgress != null) {
					onDragCellProgress();
				}
			}
		}
	}

	/// <summary>
	/// The T on the object (or its parents) whose collider is the first under the pointer, when the
	/// restrictions let it through: with clicks restricted, only what an owner allows.
	/// </summary>
	private T Hit<T>() where T : class {
		RaycastHit hit;
		if (!Physics.Raycast(camera.MouseRay(), out hit, 500)) {
			return null;
		}
		T target = hit.transform.GetComponentInParent<T>();
		if (target == null || (restrictions & Restrictions.Clicks) == 0) {
			return target;
		}
		MapObject mapObject = hit.transform.GetComponentInParent<MapObject>();
		EntityBase entity = mapObject != null && mapObject.data != null ? mapObject.data.Entity : null;
		foreach (var allowance in allowances.Values) {
			if ((allowance.Permitted & Restrictions.Clicks) != 0 || allowance.Objects.Exists(o => o != null && hit.transform.IsChildOf(o.transform))
				|| entity != null && allowance.Entities.Contains(entity)) {
				return target;
			}
		}
		return null;
	}

	/// <summary>
	/// The zoom kept for each level (0 is closest).
	/// </summary>
	public enum ZoomLevel { Close = 0, Normal = 1, Common = 2 }

	public float[] ZoomLevels = { 0f, 0.5f, 1f };

	public void Zoom(ZoomLevel _level) {
		Zoom(ZoomLevels[(int)_level]);
	}

	public void Zoom(float _zoom) {
		zoom = _zoom;
		OnZoom.Execute(zoom);
	}
}
