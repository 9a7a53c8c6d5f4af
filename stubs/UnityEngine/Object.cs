// Stand-in for UnityEngine's Object, ScriptableObject and HideFlags (Unity is not on this machine).
// A destroyed Object compares equal to null and converts to false, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Every Object takes the next lower instance ID, starting at -1, and equality and the bool
	/// conversion treat a destroyed Object like null. Instantiate copies a lone asset-like Object
	/// directly. For a GameObject or Component, it first builds the tree with blank components
	/// through CloneTree, recording each source object's copy in a map. CopyFields then fills in
	/// the serialized fields, pointing references to objects inside the tree at their copies.
	/// Finally the clone is parented and placed, and it is activated through Engine if it is active
	/// in the hierarchy.
	/// </summary>
	[Flags]
	public enum HideFlags
	{
		None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
	}

	public class Object
	{
		static int s_NextInstanceID;
		[NonSerialized] int m_InstanceID;
		[NonSerialized] internal bool m_Destroyed;
		string m_Name = "";
		HideFlags m_HideFlags;

		public Object() { m_InstanceID = --s_NextInstanceID; }

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }
		public HideFlags hideFlags { get { return m_HideFlags; } set { m_HideFlags = value; } }

		public int GetInstanceID()
		{
			if (m_InstanceID == 0) m_InstanceID = --s_NextInstanceID; // objects made without their constructor
			return m_InstanceID;
		}

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

		public static implicit operator bool(Object exists) { return IsAlive(exists); }
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
			if (xNull && yNull) return true;
			if (yNull) return !IsAlive(x);
			if (xNull) return !IsAlive(y);
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}
		public override int GetHashCode() { return GetInstanceID(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (IsAlive(obj)) Engine.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (IsAlive(obj)) Engine.DestroyNow(obj); }
		[Obsolete("use Object.Destroy instead.")]
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.m_DontDestroyOnLoad = true;
		}

		// ---- Find ----
		public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type).FirstOrDefault(); }

		// ---- Instantiate ----
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, true, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy = CreateBlank(original.GetType());
				var single = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance) { { original, copy } };
				(original as ISerializationCallbackReceiver)?.OnBeforeSerialize();
				CopyFields(original, copy, single);
				(copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject so) Engine.AwakeScriptable(so);
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(srcGo, map);
			foreach (var pair in map.ToList())
				if (pair.Key is Component)
				{
					(pair.Key as ISerializationCallbackReceiver)?.OnBeforeSerialize();
					CopyFields(pair.Key, pair.Value, map);
					(pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
				}
			clone.name = srcGo.name + "(Clone)";
			Transform src = srcGo.transform, t = clone.transform;
			if (parent == null || worldStays)
			{
				t.m_LocalPosition = src.position; t.m_LocalRotation = src.rotation; t.m_LocalScale = src.lossyScale;
			}
			t.AttachTo(parent);
			if (parent != null && worldStays) { t.position = src.position; t.rotation = src.rotation; t.SetWorldScale(src.lossyScale); }
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			if (clone.activeInHierarchy) Engine.ActivateTree(clone, true);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform.GetType(), false);
			go.m_ActiveSelf = src.m_ActiveSelf; go.m_Tag = src.m_Tag; go.layer = src.layer; go.hideFlags = src.hideFlags;
			map[src] = go;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) { map[c] = go.transform; continue; }
				Component copy = (Component)CreateBlank(c.GetType());
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				map[c] = copy;
				copy.OnAdded();
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.AttachTo(go.transform);
			}
			return go;
		}

		// As Unity's serializer does, a new script's serialized field of a [Serializable] class is never null: it gets a blank one.
		internal static void BlankSerializable(Object obj)
		{
			for (Type t = obj.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false)
						&& !ft.IsGenericType && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && f.GetValue(obj) == null)
						f.SetValue(obj, Activator.CreateInstance(ft));
				}
		}

		// A new instance through its parameterless constructor, else the shortest one given default arguments.
		internal static Object CreateBlank(Type type)
		{
			try { return (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { }
			ConstructorInfo ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(c => c.GetParameters().All(p => p.ParameterType != type)).OrderBy(c => c.GetParameters().Length).FirstOrDefault();
			if (ctor == null) return (Object)RuntimeHelpers.GetUninitializedObject(type);
			return (Object)ctor.Invoke(ctor.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
		}

		// Copies serialized fields as Unity does: public or [SerializeField] fields of game types (all fields of engine types),
		// deep-copying [Serializable] classes, arrays and lists; references to objects of the copied tree point at their copies.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) continue;
					if (TryCopyValue(f.GetValue(src), f.FieldType, map, depth, engine, out object v)) f.SetValue(dst, v);
				}
			}
		}

		static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, bool engine, out object result)
		{
			result = value;
			if (typeof(Delegate).IsAssignableFrom(type)) return false; // never serialized: the copy keeps its own
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (value != null && map.TryGetValue((Object)value, out Object mapped)) result = mapped;
				return true;
			}
			bool serializable = type.IsDefined(typeof(SerializableAttribute), false);
			if (type.IsValueType)
			{
				if (type.Assembly == typeof(Object).Assembly || engine) return true;
				if (!serializable || depth > 10) return false;
				object box = value;
				CopyFields(value, box, map, depth + 1);
				result = box;
				return true;
			}
			if (value == null) return serializable || type.IsArray || IsList(type) || engine;
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				var a = (Array)value;
				var copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					if (!TryCopyValue(a.GetValue(i), type.GetElementType(), map, depth + 1, false, out object e)) return false;
					copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (IsList(type))
			{
				Type et = type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					if (!TryCopyValue(item, et, map, depth + 1, false, out object e)) return false;
					list.Add(e);
				}
				result = list;
				return true;
			}
			if (serializable && !type.IsAbstract && depth <= 10)
			{
				object copy;
				try { copy = Activator.CreateInstance(value.GetType(), true); }
				catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(value.GetType()); }
				CopyFields(value, copy, map, depth + 1);
				result = copy;
				return true;
			}
			return engine; // engine holders keep what they referenced; the game's unserialized fields keep their initial values
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(string className)
		{
			Type t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className, false)).FirstOrDefault(x => x != null)
				?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
					.FirstOrDefault(x => x.Name == className && typeof(ScriptableObject).IsAssignableFrom(x));
			if (t == null) { Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name."); return null; }
			return CreateInstance(t);
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			var so = (ScriptableObject)CreateBlank(type);
			Engine.AwakeScriptable(so);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
