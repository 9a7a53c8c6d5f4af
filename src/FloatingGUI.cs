using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// Tutorial pointers over the screen: arrows that point at a target from the Side given, and a
/// hand that travels along targets in a loop. Each is shown for an owner (a tutorial or its root)
/// and Hide(owner) takes that owner's pointers away. Map targets are followed through the camera.
/// </summary>
public class FloatingGUI : MonoBehaviour
{
	private class Waypoint
	{
		public Func<Transform> Target;
		public Easing.EaseFunction Ease;
		public Vector3 Offset;
	}

	private class Pointer
	{
		public object Owner;
		public Transform View;
		public Vector3 Side;
		public float Rotation;
		public bool IsHand;
		public float Time;
		public readonly List<Waypoint> Path = new List<Waypoint>();
	}

	public static FloatingGUI Instance;

	[SerializeField] private Transform arrowPrefab;
	[SerializeField] private Transform handPrefab;
	[SerializeField] private float arrowDistance = 60f;
	[SerializeField] private float handStepTime = 1f;

	private readonly List<Pointer> pointers = new List<Pointer>();

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Makes the pointer layer active, so that it shows and can be cleared.
	/// </summary>
	public static void SetActive()
	{
		if (Instance != null)
			Instance.gameObject.SetActive(true);
	}

	public static void Hide(object _owner)
	{
		if (Instance == null)
			return;
		foreach (var pointer in Instance.pointers.FindAll(p => p.Owner == _owner))
		{
			if (pointer.View != null)
				Destroy(pointer.View.gameObject);
		}
		Instance.pointers.RemoveAll(p => p.Owner == _owner);
	}

	public static void ArrowShow(object _owner, Transform _target, Vector3 _side, float _rotation = 0f)
	{
		Show(_owner, Instance != null ? Instance.arrowPrefab : null, () => _target, null, Vector3.zero, _side, _rotation);
	}

	public static void ArrowShow(object _owner, EntityBase _target, Vector3 _side, float _rotation = 0f)
	{
		Show(_owner, Instance != null ? Instance.arrowPrefab : null, () => _target.ViewObjectTransform, null, Vector3.zero, _side, _rotation);
	}

	public static void HandBegin(object _owner, Transform _target, Easing.EaseFunction _ease = null)
	{
		Show(_owner, Instance != null ? Instance.handPrefab : null, () => _target, _ease, Vector3.zero, Vector3.zero, 0f);
	}

	public static void HandAppend(object _owner, Transform _target, Easing.EaseFunction _ease = null, Vector3 _offset = default(Vector3))
	{
		Append(_owner, () => _target, _ease, _offset);
	}

	public static void HandAppend(object _owner, EntityBase _target, Easing.EaseFunction _ease = null, Vector3 _offset = default(Vector3))
	{
		Append(_owner, () => _target.ViewObjectTransform, _ease, _offset);
	}

	private static void Append(object _owner, Func<Transform> _target, Easing.EaseFunction _ease, Vector3 _offset)
	{
		if (Instance == null)
			return;
		// A hand that has not begun starts at this target.
		var hand = Instance.pointers.FindLast(p => p.Owner == _owner && p.IsHand);
		if (hand == null)
			Show(_owner, Instance.handPrefab, _target, _ease, _offset, Vector3.zero, 0f);
		else
			hand.Path.Add(new Waypoint { Target = _target, Ease = _ease, Offset = _offset });
	}

	private static void Show(object _owner, Transform _prefab, Func<Transform> _target, Easing.EaseFunction _ease, Vector3 _offset, Vector3 _side, float _rotation)
	{
		if (Instance == null || _prefab == null)
			return;
		var pointer = new Pointer { Owner = _owner, Side = _side, Rotation = _rotation, IsHand = _prefab == Instance.handPrefab };
		pointer.View = Instantiate(_prefab, Instance.transform);
		pointer.View.gameObject.SetActive(true);
		pointer.Path.Add(new Waypoint { Target = _target, Ease = _ease, Offset = _offset });
		Instance.pointers.Add(pointer);
		Instance.Place(pointer);
	}

	private static Vector3 ScreenPoint(Waypoint _point)
	{
		var target = _point.Target();
		if (target == null)
			return Vector3.zero;
		// Interface targets already stand in screen space; map targets go through the camera.
		if (target is RectTransform || Camera.main == null)
			return target.position + _point.Offset;
		return Camera.main.WorldToScreenPoint(target.position + _point.Offset);
	}

	private void Place(Pointer _pointer)
	{
		if (_pointer.View == null)
			return;
		var path = _pointer.Path;
		if (!_pointer.IsHand || path.Count == 1)
		{
			_pointer.View.position = ScreenPoint(path[0]) + _pointer.Side * arrowDistance;
			if (_pointer.Side != Vector3.zero)
				_pointer.View.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(-_pointer.Side.y, -_pointer.Side.x) * Mathf.Rad2Deg + 90f + _pointer.Rotation);
			return;
		}
		// The hand goes from each target to the next in handStepTime, eased as the next one asks.
		int step = (int)(_pointer.Time / handStepTime) % path.Count;
		var to = path[(step + 1) % path.Count];
		float t = _pointer.Time / handStepTime % 1f;
		var ease = to.Ease ?? Easing.linear;
		Vector3 a = ScreenPoint(path[step]), b = ScreenPoint(to);
		_pointer.View.position = new Vector3(ease(a.x, b.x, t), ease(a.y, b.y, t), ease(a.z, b.z, t));
	}

	private void LateUpdate()
	{
		pointers.RemoveAll(p => p.View == null);
		foreach (var pointer in pointers)
		{
			pointer.Time += Time.deltaTime;
			Place(pointer);
		}
	}
}
