using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// A walker of the town: finds its way over the A* grid (roads, paths, building footprints) with a Seeker and walks the
/// nodes found, at `Speed`. Move returns false when a point cannot be reached.
/// </summary>
public class TownUnit : Unit
{
	public float Speed = 1f;
	/// <summary>
	/// MoveAround also finds its way over the grid instead of walking straight.
	/// </summary>
	public bool MoveAroundWithNavigator;

	private Seeker seeker;
	private Coroutine navCoroutine;

	protected override float GetSpeed()
	{
		return Speed;
	}

	public override bool Move(Vector3 _point)
	{
		return Move(new[] { _point });
	}

	/// <summary>
	/// Goes to each point in turn over the grid, waiting WaitMin..WaitMax between them, as Unit does.
	/// </summary>
	public override bool Move(params Vector3[] _points)
	{
		var legs = FindPaths(_points);
		if (legs == null) return false;

		StopWalking();
		IsMoving = true;
		if (gameObject.activeSelf)
		{
			navCoroutine = StartCoroutine(NavRoutine(legs));
		}

		return true;
	}

	public override void MoveAround(Vector3 _center, Vector2 _area)
	{
		if (!MoveAroundWithNavigator)
		{
			base.MoveAround(_center, _area);
			return;
		}

		StopWalking();
		if (gameObject.activeSelf)
		{
			navCoroutine = StartCoroutine(NavWanderRoutine(_center, _area));
		}
	}

	public void Stop()
	{
		StopWalking();
	}

	public override void StopWalking()
	{
		if (navCoroutine != null)
		{
			StopCoroutine(navCoroutine);
			navCoroutine = null;
			IsMoving = false;
			MoveStop();
		}

		base.StopWalking();
	}

	/// <summary>
	/// One list of world points per target (the path nodes, then the target itself), or null when one is unreachable.
	/// </summary>
	private List<List<Vector3>> FindPaths(Vector3[] _points)
	{
		if (seeker == null) seeker = GetComponent<Seeker>();
		if (seeker == null) seeker = gameObject.AddComponent<Seeker>();

		var legs = new List<List<Vector3>>();
		var from = Trans.position;
		foreach (var point in _points)
		{
			var path = seeker.StartPath(from, point);
			if (path.error) return null;

			legs.Add(new List<Vector3>(path.vectorPath) { point });
			from = point;
		}

		return legs;
	}

	private IEnumerator NavRoutine(List<List<Vector3>> _legs)
	{
		for (int i = 0; i < _legs.Count; i++)
		{
			yield return WalkLeg(_legs[i]);

			if (i < _legs.Count - 1)
			{
				yield return new WaitForSeconds(Random.Range(WaitMin, WaitMax));
			}
		}

		navCoroutine = null;
		IsMoving = false;
		MoveStop();
	}

	private IEnumerator NavWanderRoutine(Vector3 _center, Vector2 _area)
	{
		while (true)
		{
			var legs = FindPaths(new[] { _center + new Vector3(Random.Range(-_area.x, _area.x) * .5f, 0, Random.Range(-_area.y, _area.y) * .5f) });
			if (legs != null)
			{
				IsMoving = true;
				yield return WalkLeg(legs[0]);
				IsMoving = false;
				MoveStop();
			}

			yield return new WaitForSeconds(Random.Range(WaitMin, WaitMax));
		}
	}

	// Steps through the points in the parent's space, since movement uses localPosition.
	private IEnumerator WalkLeg(List<Vector3> _points)
	{
		var parent = Trans.parent;
		MoveStart(parent != null ? parent.InverseTransformPoint(_points[_points.Count - 1]) : _points[_points.Count - 1]);

		foreach (var point in _points)
		{
			var destination = parent != null ? parent.InverseTransformPoint(point) : point;
			while (Trans.localPosition != destination)
			{
				if (!IsPaused)
				{
					MoveStep(Trans, destination, GetSpeed());
				}
				yield return null;
			}
		}
	}
}
