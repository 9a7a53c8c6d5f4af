// Stand-in for the A* Pathfinding Project's path requests (Pathfinding.Seeker, Path, MonoModifier, Pathfinding.Util.ListPool):
// a Seeker searches the grid graph with A* from the walkable node nearest the start to the one nearest the end, runs the
// path modifiers on its GameObject, and hands the path to the callback on the next frame, as the real path queue does.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public class Path
	{
		public List<GraphNode> path = new List<GraphNode>();
		public List<Vector3> vectorPath = Util.ListPool<Vector3>.Claim();
		public bool error;
	}

	public enum ModifierData
	{
		None = 0,
		StrictVectorPath = 4,
		VectorPath = 8,
		All = 255
	}

	public abstract class MonoModifier : MonoBehaviour
	{
		// Modifiers with a higher priority run first.
		public int priority;

		public abstract ModifierData input { get; }
		public abstract ModifierData output { get; }

		public abstract void Apply(Path p, ModifierData source);
	}

	public class Seeker : MonoBehaviour
	{
		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
		{
			Path p = new Path();
			GridGraph graph = AstarPath.active.astarData.gridGraph;
			GridNode startNode = graph.GetNearestWalkable(start);
			GridNode endNode = graph.GetNearestWalkable(end);

			p.error = startNode == null || endNode == null || !Search(graph, startNode, endNode, p.path);
			if (!p.error)
			{
				foreach (GraphNode node in p.path) p.vectorPath.Add(node.position);
				var modifiers = new List<MonoModifier>(GetComponents<MonoModifier>());
				modifiers.Sort((a, b) => b.priority.CompareTo(a.priority));
				ModifierData source = ModifierData.All;
				foreach (MonoModifier modifier in modifiers)
				{
					if (!modifier.enabled) continue;
					modifier.Apply(p, source);
					source = modifier.output;
				}
			}

			StartCoroutine(Deliver(p, callback));
			return p;
		}

		IEnumerator Deliver(Path p, OnPathDelegate callback)
		{
			yield return null;
			if (callback != null) callback(p);
		}

		// A* over walkable nodes: a step costs its length in thousandths of a unit plus the penalty of the node entered.
		static bool Search(GridGraph graph, GridNode start, GridNode end, List<GraphNode> result)
		{
			var cost = new Dictionary<GridNode, float> { { start, 0f } };
			var parent = new Dictionary<GridNode, GridNode>();
			var closed = new HashSet<GridNode>();
			var open = new PriorityQueue<GridNode, float>();
			open.Enqueue(start, Vector3.Distance(start.position, end.position) * 1000f);

			while (open.Count > 0)
			{
				GridNode node = open.Dequeue();
				if (!closed.Add(node)) continue;
				if (node == end)
				{
					for (GridNode n = end; n != start; n = parent[n]) result.Add(n);
					result.Add(start);
					result.Reverse();
					return true;
				}
				foreach (GridNode next in graph.GetWalkableNeighbours(node))
				{
					if (closed.Contains(next)) continue;
					float g = cost[node] + Vector3.Distance(node.position, next.position) * 1000f + next.Penalty;
					if (cost.TryGetValue(next, out float known) && known <= g) continue;
					cost[next] = g;
					parent[next] = node;
					open.Enqueue(next, g + Vector3.Distance(next.position, end.position) * 1000f);
				}
			}
			return false;
		}
	}
}

namespace Pathfinding.Util
{
	// Reuses lists instead of allocating new ones: Claim takes a cleared list, Release gives it back.
	public static class ListPool<T>
	{
		static readonly Stack<List<T>> pool = new Stack<List<T>>();

		public static List<T> Claim()
		{
			lock (pool) return pool.Count > 0 ? pool.Pop() : new List<T>();
		}

		public static void Release(List<T> list)
		{
			list.Clear();
			lock (pool) pool.Push(list);
		}
	}
}
