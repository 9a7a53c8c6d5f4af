// Stand-in for Unity's 2D physics as far as src uses it (Unity is not on this machine). Only turning is simulated: a body
// turns by its angularVelocity (degrees a second), which its hinge joint's motor sets while on and angularDrag slows
// otherwise, and it sleeps below 2 degrees a second; bodies do not move or push each other. Circle colliders of different
// bodies that start or stop overlapping get OnCollisionEnter2D / OnCollisionExit2D, as contacts do in Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		public float rotation { get { return transform.eulerAngles.z; } set { transform.rotation = Quaternion.Euler(0f, 0f, value); } }
		internal override void OnAdded() { Physics2D.s_Bodies.Add(this); }
	}

	public struct JointMotor2D
	{
		public float motorSpeed { get; set; }
		public float maxMotorTorque { get; set; }
	}

	[RequireComponent(typeof(Rigidbody2D))]
	public class HingeJoint2D : Behaviour
	{
		public bool useMotor { get; set; }
		public JointMotor2D motor { get; set; }
	}

	public class Collider2D : Behaviour
	{
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		public Vector2 offset { get; set; }
		internal override void OnAdded() { Physics2D.s_Circles.Add(this); }

		internal bool Overlaps(CircleCollider2D other)
		{
			float scale = transform.lossyScale.x, otherScale = other.transform.lossyScale.x;
			Vector3 centre = transform.TransformPoint(offset), otherCentre = other.transform.TransformPoint(other.offset);
			return Vector3.Distance(centre, otherCentre) < radius * scale + other.radius * otherScale;
		}
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }
	}

	public static class Physics2D
	{
		internal static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
		internal static readonly List<CircleCollider2D> s_Circles = new List<CircleCollider2D>();
		static readonly HashSet<(CircleCollider2D, CircleCollider2D)> s_Touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();
		const float SleepAngularVelocity = 2f;

		internal static void Clear()
		{
			s_Bodies.Clear();
			s_Circles.Clear();
			s_Touching.Clear();
		}

		/// <summary>One physics step of deltaTime seconds: turning, then contacts.</summary>
		public static void Simulate(float deltaTime)
		{
			s_Bodies.RemoveAll(b => b.m_Destroyed);
			s_Circles.RemoveAll(c => c.m_Destroyed);
			foreach (Rigidbody2D body in s_Bodies.Where(b => b.gameObject.activeInHierarchy && !b.isKinematic))
			{
				HingeJoint2D joint = body.GetComponent<HingeJoint2D>();
				float speed = joint != null && joint.enabled && joint.useMotor ? joint.motor.motorSpeed : body.angularVelocity / (1f + deltaTime * body.angularDrag);
				body.angularVelocity = Mathf.Abs(speed) < SleepAngularVelocity ? 0f : speed;
				if (body.angularVelocity != 0f) body.transform.Rotate(0f, 0f, body.angularVelocity * deltaTime);
			}
			var live = s_Circles.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
			var touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
					if (live[i].attachedRigidbody != live[j].attachedRigidbody && live[i].Overlaps(live[j]))
						touching.Add((live[i], live[j]));
			foreach (var pair in touching.Where(p => !s_Touching.Contains(p)).ToList()) Contact(pair, "OnCollisionEnter2D");
			foreach (var pair in s_Touching.Where(p => !touching.Contains(p)).ToList()) Contact(pair, "OnCollisionExit2D");
			s_Touching.Clear();
			s_Touching.UnionWith(touching);
		}

		static void Contact((CircleCollider2D a, CircleCollider2D b) pair, string message)
		{
			if (pair.a == null || pair.b == null) return;
			pair.a.gameObject.SendMessage(message, new Collision2D { gameObject = pair.b.gameObject }, SendMessageOptions.DontRequireReceiver);
			pair.b.gameObject.SendMessage(message, new Collision2D { gameObject = pair.a.gameObject }, SendMessageOptions.DontRequireReceiver);
		}
	}
}
