using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// The town map: the navigation grid that map objects stand on. An object's footprint takes the grid
/// nodes under it (owner and walking penalty), the ring of nodes around it is its safety zone (when it
/// uses one) and the ring beyond that its bonus zone. Dragging moves one object (CurrenltyDragged).
/// The map answers the map objects' taps: it holds the selected object and starts a drag on a long press.
/// </summary>
public class Map : MonoBehaviour
{
	public enum MapControlMode { Normal, Drag }

	public static Map instance;

	/// <summary>
	/// Raised with the grid's centre, width and depth when its nodes change (a map object takes its place).
	/// </summary>
	public static event Action<Vector3, int, int> onGridUpdate;

	public MapControlMode currentMode = MapControlMode.Normal;

	public MapObject CurrenltyDragged { get; private set; }

	/// <summary>
	/// The map object that the last tap selected, or null.
	/// </summary>
	public MapObject Selected { get; private set; }

	private Action onConfirm, onCancel;

	private Vector3 dragStart;

	void Awake()
	{
		instance = this;
		MapObject.onMapObjectSelect = OnSelect;
		MapObject.onMapObjectLongPress = OnLongPress;
	}

	void Start()
	{
		if (GameCamera.instance != null)
			GameCamera.instance.onTryObjectDrag += FollowPointer;
		GameCamera.OnEmptyClick += Deselect;
	}

	void OnDestroy()
	{
		GameCamera.OnEmptyClick -= Deselect;
	}

	/// <summary>
	/// A tap on a map object: the first selects it (it rises, with its highlight), a second one on the
	/// selected object lets its selection handlers act. Nothing is selected while an object is dragged.
	/// </summary>
	private bool OnSelect(MapObject _object)
	{
		if (currentMode == MapControlMode.Drag)
			return false;
		if (Selected == _object)
			return true;
		Deselect();
		Selected = _object;
		_object.Select();
		SelectionHighlight.instance.ShowHighlight(_object, _object.IsDynamic);
		return false;
	}

	/// <summary>
	/// The selected object, if any, is selected no more.
	/// </summary>
	public void Deselect()
	{
		if (Selected != null)
			Selected.Deselect();
		Selected = null;
	}

	/// <summary>
	/// A long press on a draggable object of the player's own starts its drag.
	/// </summary>
	private bool OnLongPress(MapObject _object)
	{
		if (currentMode == MapControlMode.Drag || _object.data == null || !_object.data.Entity.Player.IsCurrent())
			return false;
		Deselect();
		Selected = _object;
		_object.StartDrag();
		return true;
	}

	/// <summary>
	/// The dragged object follows the pointer over the grid's cells.
	/// </summary>
	private void FollowPointer(ref Transform _dragged)
	{
		if (_dragged != null || currentMode != MapControlMode.Drag || CurrenltyDragged == null)
			return;
		Vector3 point = GameCamera.instance.ScreenPointToNavCoord();
		CurrenltyDragged.transform.position = new Vector3(point.x, CurrenltyDragged.transform.position.y, point.z);
		SnapToNavGrid(CurrenltyDragged);
		_dragged = CurrenltyDragged.transform;
	}

	/// <summary>
	/// Whether the dragged object may stand where it is now: every cell of its footprint is on the grid,
	/// free (its own rule, else no other object and no other's safety zone on it) and, unless the object
	/// skips the check, in an open zone.
	/// </summary>
	public bool CanPlace(MapObject _object)
	{
		GridGraph grid = Grid;
		if (grid == null || grid.nodes == null)
			return true;
		Bounds area = _object.BoundingBox;
		area.Expand(new Vector3(-0.01f, 0f, -0.01f) * grid.nodeSize);
		List<GraphNode> nodes = grid.GetNodesInArea(area);
		if (nodes.Count < Mathf.RoundToInt(_object.MapSize.x / grid.nodeSize) * Mathf.RoundToInt(_object.MapSize.z / grid.nodeSize))
			return false;
		foreach (GraphNode node in nodes)
		{
			bool free = _object.NodeIsAvailable != null
				? _object.NodeIsAvailable(_object, _object.data.Entity.EntityData, node)
				: (node.mapObject == null || node.mapObject == _object) && (node.SafetyZones == null || node.SafetyZones.TrueForAll(z => z == _object));
			if (!free || !node.Walkable)
				return false;
			if (_object.AreaMethod == MapObject.AreaType.Normal && !AreaManager.GetUnlocked(Mimenia.SDK.MapSimple.Instance.AreaGet((Vector3)node.position)))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Puts the dragged object down where it stands, when it may stand there; false leaves the drag on.
	/// </summary>
	public bool ConfirmDrag()
	{
		MapObject dragged = CurrenltyDragged;
		if (currentMode != MapControlMode.Drag || dragged == null || !CanPlace(dragged))
			return false;
		dragged.ApplyToMap();
		EndDrag();
		onConfirm.Execute();
		return true;
	}

	/// <summary>
	/// The dragged object goes back to where its drag started.
	/// </summary>
	public void CancelDrag()
	{
		if (currentMode != MapControlMode.Drag || CurrenltyDragged == null)
			return;
		CurrenltyDragged.transform.position = dragStart;
		EndDrag();
		onCancel.Execute();
	}

	private void EndDrag()
	{
		currentMode = MapControlMode.Normal;
		CurrenltyDragged = null;
		Deselect();
	}

	private static GridGraph Grid
	{
		get { return AstarPath.active != null ? AstarPath.active.astarData.gridGraph : null; }
	}

	/// <summary>
	/// Moves the object so that its footprint covers whole grid cells: an odd side is centred on a cell,
	/// an even side on the line between two.
	/// </summary>
	public static void SnapToNavGrid(MapObject _object)
	{
		GridGraph grid = Grid;
		float cell = grid != null ? grid.nodeSize : 1f;
		Vector3 corner = grid != null ? grid.center - new Vector3(grid.width, 0f, grid.depth) * (cell * 0.5f) : Vector3.zero;
		Vector3 pos = _object.transform.position;
		_object.transform.position = new Vector3(
			Snap(pos.x - corner.x, _object.MapSize.x, cell) + corner.x,
			pos.y,
			Snap(pos.z - corner.z, _object.MapSize.z, cell) + corner.z);
	}

	private static float Snap(float _offset, float _size, float _cell)
	{
		return (Mathf.RoundToInt(_size / _cell) % 2 == 1 ? Mathf.Floor(_offset / _cell) + 0.5f : Mathf.Round(_offset / _cell)) * _cell;
	}

	/// <summary>
	/// Writes the object onto the nodes of the area, after taking it off the nodes it held. A node that
	/// another object holds stays with that object unless _forceClear.
	/// </summary>
	public static void ApplyNavArea(Bounds _area, MapObject _object, bool forceClear = false)
	{
		Release(_object);
		GridGraph grid = Grid;
		if (grid == null || grid.nodes == null)
		{
			return;
		}

		// A node on the area's edge belongs to the cell beside it.
		_area.Expand(new Vector3(-0.01f, 0f, -0.01f) * grid.nodeSize);
		foreach (GraphNode node in grid.GetNodesInArea(_area))
		{
			if (node.mapObject != null && node.mapObject != _object && !forceClear)
			{
				continue;
			}
			node.mapObject = _object;
			node.Penalty = (uint)_object.Penalty;
			_object.Nodes.Add(node);
		}

		Bounds safety = _area;
		safety.Expand(new Vector3(grid.nodeSize * 2f, 0f, grid.nodeSize * 2f));
		Bounds bonus = safety;
		bonus.Expand(new Vector3(grid.nodeSize * 2f, 0f, grid.nodeSize * 2f));
		foreach (GraphNode node in grid.GetNodesInArea(bonus))
		{
			if (_area.Contains(node.position))
			{
				continue;
			}
			if (!safety.Contains(node.position))
			{
				_object.BonusNodes.Add(node);
			}
			else if (_object.UseSafety)
			{
				if (node.SafetyZones == null)
				{
					node.SafetyZones = new List<MonoBehaviour>();
				}
				node.SafetyZones.Add(_object);
				_object.SafetyNodes.Add(node);
			}
		}
		onGridUpdate?.Invoke(grid.center, grid.width, grid.depth);
	}

	private static void Release(MapObject _object)
	{
		foreach (GraphNode node in _object.Nodes)
		{
			if (node.mapObject == _object)
			{
				node.mapObject = null;
				node.Penalty = 0;
			}
		}
		foreach (GraphNode node in _object.SafetyNodes)
		{
			if (node.SafetyZones != null)
			{
				node.SafetyZones.Remove(_object);
			}
		}
		_object.Nodes.Clear();
		_object.SafetyNodes.Clear();
		_object.BonusNodes.Clear();
	}

	/// <summary>
	/// The object follows the drag from here.
	/// </summary>
	public void StartDrag(MapObject _object, Action _onConfirm, Action _onCancel)
	{
		currentMode = MapControlMode.Drag;
		CurrenltyDragged = _object;
		dragStart = _object.transform.position;
		onConfirm = _onConfirm;
		onCancel = _onCancel;
		// A producer that is moved shows what it makes there, with its bonus, until the drag ends.
		var producer = _object.data != null ? _object.data.Entity as Mimenia.SDK.Entities.EntityProducer : null;
		if (producer != null && producer.ViewObject != null)
			Bubbles.ShowCustom(producer.BubbleNode, "hint", Bubbles.BHouseHint(producer.ViewObject));
	}

	/// <summary>
	/// Where the entity is saved: one that is dragged stays at its place before the drag until its drop is confirmed.
	/// </summary>
	public static Vector3 SavedPosition(Mimenia.SDK.Entities.EntityBase _entity)
	{
		MapObject dragged = instance != null ? instance.CurrenltyDragged : null;
		if (dragged == null || dragged.data == null || dragged.data.Entity != _entity)
			return _entity.ViewObjectPosition;
		return dragged.transform.parent.InverseTransformPoint(instance.dragStart);
	}

	/// <summary>
	/// The dragged object changed its footprint (a flip): it is snapped to the grid again.
	/// </summary>
	public void SwitchDrag(MapObject _object)
	{
		CurrenltyDragged = _object;
		SnapToNavGrid(_object);
	}
}
