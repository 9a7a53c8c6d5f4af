// Stand-in for UnityEngine's Camera (Unity is not on this machine): no rendering, but the projection maths
// (orthographic and perspective) between world, viewport and screen points, as Unity computes it.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float m_Aspect = -1f;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float depth { get; set; }

		/// <summary>The camera's part of the screen, in 0..1 viewport units.</summary>
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
			set { m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f; }
			set { m_Aspect = value; }
		}

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		internal override void OnAdded() { Engine.s_Cameras.Add(this); }
		public static Camera main { get { return Engine.s_Cameras.FirstOrDefault(c => !c.m_Destroyed && c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")); } }
		public static Camera current { get { return null; } }

		// Half extents of the view at distance z along the camera's forward axis.
		Vector2 HalfSize(float z)
		{
			float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0) * z;
			return new Vector2(h * aspect, h);
		}
		Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = ToCamera(position);
			Vector2 half = HalfSize(p.z);
			return new Vector3(half.x == 0f ? 0.5f : p.x / half.x * 0.5f + 0.5f, half.y == 0f ? 0.5f : p.y / half.y * 0.5f + 0.5f, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfSize(position.z);
			var p = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * p;
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		/// <summary>A ray from the near plane through the point (toward the camera's forward for orthographic cameras).</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : (origin - transform.position).normalized;
			return new Ray(origin, direction);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
