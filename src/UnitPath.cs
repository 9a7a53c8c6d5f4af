/*
 * A serialized graph of transitions between BoxCollider nodes that a unit walks through. GetNext
 * picks a random connection from the current node by transition type. Normal links work both ways,
 * MoveAlong links work both ways except back to the previous node, and any other type goes only
 * from From to To. NodeData carries the target collider and its wait range, and UnitPathMono draws
 * the graph as coloured gizmos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Object = System.Object;

public class UnitPathMono : MonoBehaviour
{
    public UnitPath Path = new UnitPath();

    void OnDrawGizmosSelected()
    {
        Path.DrawGizmos();
    }
}

[Serializable]
public class UnitPath
{
    enum TransitionType
    {
        Normal, // равносильное соединение
        MoveAlong, 
        OneWay
    }
	
    [Serializable]
    class Transition
    {
        public TransitionType Type;
				
        public BoxCollider From;
        public BoxCollider To;

        public float WaitMin = 2f;
        public float WaitMax = 4.5f;
    }
	
    [SerializeField]
	// ReSharper disable once InconsistentNaming
	List<Transition> WalkPath = new List<Transition>();

	#region methods
	/// <summary>
	/// Example: with A–B Normal and B–C MoveAlong, standing at B after coming from C yields only A.
	/// </summary>
	List<NodeData> GetConnections([NotNull] BoxCollider _currentNode, [CanBeNull] BoxCollider _previousNode)
    {
	    var result = new List<NodeData>();
	    foreach (var transition in WalkPath)
	    {
			switch (transition.Type)
			{
				case TransitionType.Normal:
					if (transition.From == _currentNode)
						result.AddOnce(new NodeData(transition.To, transition.WaitMin, transition.WaitMax));
					if (transition.To == _currentNode)
						result.AddOnce(new NodeData(transition.From, transition.WaitMin, transition.WaitMax));
					break;
				case TransitionType.MoveAlong:
					if (transition.From == _currentNode && transition.To != _previousNode)
						result.AddOnce(new NodeData(transition.To, transition.WaitMin, transition.WaitMax));
					if (transition.To == _currentNode && transition.From != _previousNode)
						result.AddOnce(new NodeData(transition.From, transition.WaitMin, transition.WaitMax));
					break;
				default:
					if (transition.From == _currentNode)
						result.AddOnce(new NodeData(transition.To, transition.WaitMin, transition.WaitMax));
					break;
			}
		}
	    return result;
    }

	[CanBeNull]
	public NodeData GetNext([CanBeNull]BoxCollider _currentNode, [CanBeNull]BoxCollider _previousNode)
	{
		if (_currentNode == null)
		{
			// With no current node, the walk starts at the first transition's From. An empty path
			// gives a default NodeData whose Point is null and whose waits are zero.
			var first = WalkPath.First(null);
			return first == null ? new NodeData() :  new NodeData(first.From, first.WaitMin, first.WaitMax);
		}

        var connections = GetConnections(_currentNode,_previousNode);
		return connections.GetRandom();
		
	}
	
	[CanBeNull]
	public NodeData GetRandom()
    {
		// Random.Range with integer bounds returns 0 or 1, so each end of the chosen transition is
		// equally likely.
		var t = WalkPath.GetRandom();
		if (t == null)
			return new NodeData();
		return new NodeData(
			Random.Range(0, 2) == 0 ? t.From : t.To,
			t.WaitMin, t.WaitMax);
    }
	
	
	[CanBeNull]
	public BoxCollider GetFirst()
	{
		if (WalkPath.Count == 0)
			return null;
		return WalkPath[0].From;
	}
	
	[CanBeNull]
	public BoxCollider GetNearest(Vector3 _position)
	{
		var nearestDistance = float.MaxValue;
		float distance;
		BoxCollider nearest = null;

		// Compares the colliders' world centres with the world position, and skips null ends.
		foreach (var transition in WalkPath)
		{
			if (transition.From != null)
			{
				distance = (transition.From.GetPoint() - _position).magnitude;
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					nearest = transition.From;
				}
			}
			if (transition.To != null)
			{
				distance = (transition.To.GetPoint() - _position).magnitude;
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					nearest = transition.To;
				}
			}
		}

		return nearest;
	}
	
	public struct NodeData
	{
		public float WaitMin;
		public float WaitMax;
		public BoxCollider Point;

		public NodeData(BoxCollider _point, float _waitMin, float _waitMax)
		{
			Point = _point;
			WaitMax = _waitMax;
			WaitMin = _waitMin;
		}

		/// <summary>
		/// Point must be set; a default NodeData has none.
		/// </summary>
		public Vector3 GetRandomPoint(Transform _target = null)
		{
			return Point.GetRandomPoint(target: _target);
		}
	}

	public bool IsEmtpy()
	{
		return WalkPath.Count == 0;
	}

	/// <summary>
	/// Colours each link by its type, draws it only when both ends exist, and resets the gizmo
	/// colour to white afterwards.
	/// </summary>
	public void DrawGizmos()
	{
		foreach (var current in WalkPath)
		{
			switch (current.Type)
			{
				case TransitionType.Normal:
					Gizmos.color = Color.blue;
					break;
				case TransitionType.MoveAlong:
					Gizmos.color = Color.yellow;
					break;
				case TransitionType.OneWay:
					Gizmos.color = Color.red;
					break;
			}

			if(current.From != null && current.To != null)
				Gizmos.DrawLine(current.From.GetPoint(), current.To.GetPoint());
		}
		Gizmos.color = Color.white;
		
	}
    #endregion
}
