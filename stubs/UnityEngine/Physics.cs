// Stand-in for UnityEngine's Physics queries, colliders, RaycastHit, LayerMask and the rigidbody/joint holders
// (Unity is not on this machine). Rays are cast against the enabled colliders of active objects; there is no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static bool queriesHitTriggers { get; set; } = true;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction).Any();
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction).OrderBy(h => h.distance).FirstOrDefault();
			return hitInfo.collider != null;
		}
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		static IEnumerable<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) yield break;
			bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			foreach (Collider c in Engine.s_Colliders.ToList())
			{
				if (c.m_Destroyed || !c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !hitTriggers)) continue;
				if (c.Intersect(origin, dir, out float distance, out Vector3 normal) && distance <= maxDistance)
					yield return new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c };
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		internal override void OnAdded() { Engine.s_Colliders.Add(this); }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			Vector3 dir = ray.direction.normalized;
			hitInfo = default;
			if (!Intersect(ray.origin, dir, out float d, out Vector3 n) || d > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.origin + dir * d, normal = n, distance = d, collider = this };
			return true;
		}
		// Distance along the (unit) direction to where the ray enters this collider; a ray starting inside hits nothing.
		internal virtual bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 h = size * 0.5f, min = Vector3.positiveInfinity, max = Vector3.negativeInfinity;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
					min = Vector3.Min(min, corner); max = Vector3.Max(max, corner);
				}
				var b = new Bounds();
				b.SetMinMax(min, max);
				return b;
			}
		}

		// Slab test in the collider's own space (so rotation and scale count); distances stay world distances.
		internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			Vector3 o = transform.InverseTransformPoint(origin) - center, d = transform.InverseTransformVector(direction);
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float h = Math.Abs(size[i]) * 0.5f;
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < -h || o[i] > h) return false;
					continue;
				}
				float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if (near > tMin) { tMin = near; axis = i; sign = d[i] > 0f ? -1f : 1f; }
				tMax = Math.Min(tMax, far);
			}
			if (axis < 0 || tMin > tMax || tMin < 0f) return false;
			distance = tMin;
			Vector3 local = Vector3.zero;
			local[axis] = sign;
			normal = transform.TransformDirection(local).normalized;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}
		public override Bounds bounds { get { float r = WorldRadius * 2f; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r)); } }

		internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			Vector3 c = transform.TransformPoint(center), oc = origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, direction), q = oc.sqrMagnitude - r * r;
			float disc = b * b - q;
			if (q <= 0f || disc < 0f) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f) return false;
			distance = t;
			normal = (origin + direction * t - c).normalized;
			return true;
		}
	}

	// Holders: nothing is simulated here.
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		/// <summary>
		/// Writes go straight to the transform here, while in Unity setting Rigidbody.position
		/// moves the body and the transform follows only after the next physics step.
		/// </summary>
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
	}

	public class Joint : Component
	{
		public Vector3 anchor { get; set; }
	}

}
