// Stand-in for UnityEngine's GameObject, Component and Behaviour (Unity is not on this machine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal string m_Tag = "Untagged";
		[NonSerialized] internal bool m_DontDestroyOnLoad;
		[NonSerialized] internal int m_SceneHandle = SceneManagement.SceneManager.ActiveHandle;
		int m_Layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, typeof(Transform), true) { }
		public GameObject(string name, params Type[] components)
			: this(name, components != null && components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), true)
		{
			foreach (Type t in components ?? Type.EmptyTypes) AddComponent(t);
		}
		internal GameObject(string name, Type transformType, bool inScene)
		{
			this.name = name;
			m_Transform = (Transform)CreateBlank(transformType);
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (inScene) m_Transform.AttachTo(null);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored as the layer here, while Unity accepts only layers 0 to 31 and reports
		/// an error for other values.
		/// </summary>
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		/// <summary>
		/// Any non-empty string is accepted as the tag here, while Unity rejects a tag that is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
		/// <summary>
		/// This is a plain string comparison, so a tag that was never defined simply gives false
		/// here, while Unity reports that the tag is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return m_Tag == tag; }
		public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.SceneOf(this); } }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy) Engine.ActivateTree(this, !was);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed) return null;
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) m_Transform.BecomeRect();
				return m_Transform;
			}
			if (componentType.IsAbstract || componentType.IsInterface || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("Cannot add component of type '" + componentType.Name + "' to '" + name + "'.");
				return null;
			}
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because it does not allow multiple instances.");
				return null;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
			var c = (Component)CreateBlank(componentType);
			if (c is MonoBehaviour) BlankSerializable(c);
			c.m_GameObject = this;
			m_Components.Add(c);
			c.OnAdded();
			if (activeInHierarchy) Engine.ActivateComponent(c);
			return c;
		}

		internal IEnumerable<Component> Live { get { return m_Components.Where(c => !c.m_Destroyed); } }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return Live.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return Live.OfType<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return Live.Where(type.IsInstanceOfType).ToArray(); }

		// Depth first: this object first, then its children; inactive objects only with includeInactive.
		internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (Component c in Live) if (type.IsInstanceOfType(c)) yield return c;
			foreach (Transform child in m_Transform.m_Children.ToList())
				foreach (Component c in child.gameObject.InChildren(type, includeInactive)) yield return c;
		}
		internal IEnumerable<Component> InParent(Type type, bool includeInactive)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.Live) if (type.IsInstanceOfType(c)) yield return c;
			}
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)InChildren(typeof(T), includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return InChildren(type, includeInactive).ToArray(); }
		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)InParent(typeof(T), includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return InParent(typeof(T), includeInactive).Cast<T>().ToArray(); }

		// ---- messages ----
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.SendMessage(new[] { this }, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			var targets = InChildren(typeof(Transform), false).Select(t => t.gameObject).ToList();
			if (!Engine.SendMessage(targets, methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// ---- finding ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string[] parts = name.Split('/');
				int first = parts[0].Length == 0 ? 1 : 0;
				foreach (Transform root in Engine.Roots)
				{
					if (root.name != parts[first]) continue;
					Transform t = first + 1 < parts.Length ? root.Find(string.Join("/", parts, first + 1, parts.Length - first - 1)) : root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.m_Transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
		internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }
		// Called once the component is on its object (before Awake): registers it where the engine looks it up.
		internal virtual void OnAdded() { }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed)
				{
					if (value) Engine.ActivateComponent(mb);
					else Engine.DeactivateComponent(mb, false);
				}
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}
}
