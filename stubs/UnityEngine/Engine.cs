// Stand-in for UnityEngine's player loop and Time (Unity is not on this machine).
// Engine is NOT a Unity API: it is the driver that the start program (host/) and the tests call to run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class Invocation { public MonoBehaviour Owner; public string Method; public double Due; public float Rate; }

		internal static readonly List<Transform> Roots = new List<Transform>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> s_Scriptables = new List<ScriptableObject>();
		internal static readonly List<Camera> s_Cameras = new List<Camera>();
		internal static readonly List<Collider> s_Colliders = new List<Collider>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
		static readonly HashSet<Object> s_Destroying = new HashSet<Object>();
		static readonly HashSet<Assembly> s_Started = new HashSet<Assembly>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int s_EndOfFramePass, s_FixedCount;
		const double Epsilon = 1e-5;

		static string s_DataFolder, s_ResourcesFolder;

		/// <summary>Folder for saved data (PlayerPrefs, Application.persistentDataPath...). Default: ./run. Setting it reloads PlayerPrefs from there.</summary>
		public static string DataFolder
		{
			get { return s_DataFolder ?? (s_DataFolder = Path.Combine(Directory.GetCurrentDirectory(), "run")); }
			set { s_DataFolder = value; PlayerPrefs.Unload(); SystemInfo.s_DeviceId = null; }
		}

		/// <summary>Folder that Resources.Load reads. Default: the `resources` folder next to `src`, found walking up from the current directory.</summary>
		public static string ResourcesFolder
		{
			get
			{
				if (s_ResourcesFolder != null) return s_ResourcesFolder;
				for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "resources")) && Directory.Exists(Path.Combine(d.FullName, "src")))
						return s_ResourcesFolder = Path.Combine(d.FullName, "resources");
				return s_ResourcesFolder = Path.Combine(Directory.GetCurrentDirectory(), "resources");
			}
			set { s_ResourcesFolder = value; Resources.s_Cache.Clear(); }
		}

		/// <summary>True once Quit ran (directly, or at the end of the frame in which the game called Application.Quit).</summary>
		public static bool HasQuit { get; private set; }
		internal static bool s_QuitRequested;

		/// <summary>Runs the game's [RuntimeInitializeOnLoadMethod] static methods once (BeforeSceneLoad first, then the others).</summary>
		public static void Start(Assembly game)
		{
			if (!s_Started.Add(game)) return;
			Type[] types;
			try { types = game.GetTypes(); }
			catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
			var methods = types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Select(m => new { m, a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() })
				.Where(x => x.a != null && x.m.GetParameters().Length == 0)
				.OrderBy(x => Array.IndexOf(s_LoadOrder, x.a.loadType)).ToList();
			bool sceneLoaded = false;
			foreach (var x in methods)
			{
				if (!sceneLoaded && Array.IndexOf(s_LoadOrder, x.a.loadType) > Array.IndexOf(s_LoadOrder, RuntimeInitializeLoadType.BeforeSceneLoad))
				{
					sceneLoaded = true;
					SceneManagement.SceneManager.RaiseFirstSceneLoaded();
				}
				try { x.m.Invoke(null, null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
			if (!sceneLoaded) SceneManagement.SceneManager.RaiseFirstSceneLoaded();
		}
		static readonly RuntimeInitializeLoadType[] s_LoadOrder =
		{
			RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
			RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad, RuntimeInitializeLoadType.AfterSceneLoad
		};

		static readonly MainThreadContext s_MainThread = new MainThreadContext();

		sealed class MainThreadContext : System.Threading.SynchronizationContext
		{
			readonly System.Collections.Concurrent.ConcurrentQueue<KeyValuePair<System.Threading.SendOrPostCallback, object>> m_Posted
				= new System.Collections.Concurrent.ConcurrentQueue<KeyValuePair<System.Threading.SendOrPostCallback, object>>();

			public override void Post(System.Threading.SendOrPostCallback d, object state) { m_Posted.Enqueue(new KeyValuePair<System.Threading.SendOrPostCallback, object>(d, state)); }

			internal void Clear() { while (m_Posted.TryDequeue(out _)) { } }

			internal void RunPosted()
			{
				int count = m_Posted.Count;
				while (count-- > 0 && m_Posted.TryDequeue(out var p))
				{
					try { p.Key(p.Value); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
		}

		/// <summary>Runs one frame of deltaTime seconds (scaled by Time.timeScale for game time).</summary>
		public static void Step(float deltaTime)
		{
			// As in Unity, what an await in the game's code continues with runs on this thread, in the frame loop.
			var outer = System.Threading.SynchronizationContext.Current;
			System.Threading.SynchronizationContext.SetSynchronizationContext(s_MainThread);
			Time.BeginFrame(Math.Max(0f, deltaTime));
			Input.BeginFrame();
			// Start, once, before the first Update (components that start during this pass start too)
			for (int i = 0; i < s_Behaviours.Count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Destroyed || mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
				mb.m_Started = true;
				MethodInfo start = FindMethod(mb.GetType(), "Start", 0);
				if (start == null) continue;
				object r = Call(mb, start, null);
				if (r is IEnumerator routine) StartCoroutine(mb, routine, "Start");
			}
			// No Time.maximumDeltaTime cap applies, so every fixed step the frame covers runs. For
			// example, Step(1f) with the 0.02 default gives 50 FixedUpdate calls, each followed by
			// a physics step, where Unity would first clamp the frame to a third of a second by
			// default.
			while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + Epsilon && Time.s_FixedDeltaTime > 0f)
			{
				Time.s_FixedTime += Time.s_FixedDeltaTime;
				Time.s_InFixedStep = true;
				s_FixedCount++;
				Broadcast("FixedUpdate");
				Physics2D.Simulate(Time.s_FixedDeltaTime);
				Resume(c => c.m_Wait is WaitForFixedUpdate && c.m_WaitStamp < s_FixedCount);
				Time.s_InFixedStep = false;
			}
			Broadcast("Update");
			Resume(ReadyAfterUpdate);
			s_MainThread.RunPosted();
			RunInvokes();
			Broadcast("LateUpdate");
			Canvas.ForceUpdateCanvases(); // as before rendering: dirty layouts and UI geometry are rebuilt
			s_EndOfFramePass++;
			Resume(c => c.m_Wait is WaitForEndOfFrame && c.m_WaitStamp < s_EndOfFramePass);
			var due = s_PendingDestroy.Where(p => p.Value <= Time.s_Time + Epsilon).ToList();
			s_PendingDestroy.RemoveAll(p => p.Value <= Time.s_Time + Epsilon);
			foreach (var p in due) DestroyNow(p.Key);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_Cameras.RemoveAll(c => c.m_Destroyed);
			s_Colliders.RemoveAll(c => c.m_Destroyed);
			System.Threading.SynchronizationContext.SetSynchronizationContext(outer);
			if (s_QuitRequested) Quit();
		}

		/// <summary>Steps frames of frameTime (unscaled) seconds until `seconds` have passed.</summary>
		public static void Run(float seconds, float frameTime)
		{
			if (frameTime <= 0f) throw new ArgumentOutOfRangeException(nameof(frameTime));
			for (double elapsed = 0; elapsed + Epsilon < seconds; elapsed += frameTime) Step(frameTime);
		}

		/// <summary>Sends OnApplicationPause(paused) to every live MonoBehaviour.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				MethodInfo m = FindMethod(mb.GetType(), "OnApplicationPause", 1);
				if (m != null && m.GetParameters()[0].ParameterType == typeof(bool) && Object.IsAlive(mb)) Call(mb, m, new object[] { paused });
			}
		}

		/// <summary>Sends OnApplicationQuit to every live MonoBehaviour and saves PlayerPrefs (once).</summary>
		public static void Quit()
		{
			if (HasQuit) return;
			HasQuit = true;
			foreach (MonoBehaviour mb in LiveBehaviours()) if (Object.IsAlive(mb)) Send(mb, "OnApplicationQuit");
			Application.RaiseQuitting();
			PlayerPrefs.Save();
		}

		/// <summary>For tests: destroys every object now, clears the scene, resets Time, Input, scenes and PlayerPrefs (in memory).</summary>
		public static void Reset()
		{
			foreach (Transform root in Roots.ToList()) DestroyNow(root.gameObject);
			foreach (ScriptableObject so in s_Scriptables.ToList()) DestroyNow(so);
			Roots.Clear(); s_Behaviours.Clear(); s_Cameras.Clear(); s_Colliders.Clear(); Physics2D.Clear(); s_MainThread.Clear(); s_Scriptables.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
			s_PendingDestroy.Clear(); s_Destroying.Clear(); s_Started.Clear();
			s_EndOfFramePass = 0; s_FixedCount = 0;
			HasQuit = false; s_QuitRequested = false;
			Time.ResetTime();
			PlayerPrefs.Clear();
			Input.ResetState();
			Resources.s_Cache.Clear();
			SceneManagement.SceneManager.ResetScenes();
		}

		static List<MonoBehaviour> LiveBehaviours() { return s_Behaviours.Where(mb => !mb.m_Destroyed && mb.m_Awoken).ToList(); }

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			var key = (type, name, parameterCount);
			if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount);
			return s_Methods[key] = found;
		}

		internal static object Call(Object target, MethodInfo method, object[] args)
		{
			try { return method.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (Exception e) { Debug.LogException(e, target); }
			return null;
		}

		internal static void Send(Object target, string message)
		{
			MethodInfo m = FindMethod(target.GetType(), message, 0);
			if (m != null) Call(target, m, null);
		}

		static void Broadcast(string message)
		{
			int n = s_Behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled) Send(mb, message);
			}
		}

		// SendMessage/BroadcastMessage: every MonoBehaviour of the active objects given; true if one had the method.
		internal static bool SendMessage(IEnumerable<GameObject> targets, string name, object value)
		{
			bool received = false;
			foreach (GameObject g in targets)
			{
				if (!g.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in g.Live.OfType<MonoBehaviour>().ToList())
				{
					MethodInfo one = FindMethod(mb.GetType(), name, 1);
					bool fits = one != null && (value == null ? !one.GetParameters()[0].ParameterType.IsValueType : one.GetParameters()[0].ParameterType.IsInstanceOfType(value));
					MethodInfo none = FindMethod(mb.GetType(), name, 0);
					if (value != null && fits) { received = true; Call(mb, one, new[] { value }); }
					else if (none != null) { received = true; Call(mb, none, null); }
					else if (fits) { received = true; Call(mb, one, new object[] { null }); }
				}
			}
			return received;
		}

		// ---- lifecycle ----

		internal static void AwakeScriptable(ScriptableObject so)
		{
			s_Scriptables.Add(so);
			Send(so, "Awake");
			if (!so.m_Destroyed) Send(so, "OnEnable");
		}

		// Awake once, then OnEnable if enabled, for a component whose object is active in the hierarchy.
		internal static void ActivateComponent(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.m_Destroyed) return;
			if (!mb.m_Awoken) { mb.m_Awoken = true; Send(mb, "Awake"); }
			if (mb.enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.m_OnEnableCalled = true;
				Send(mb, "OnEnable");
			}
		}

		internal static void DeactivateComponent(MonoBehaviour mb, bool stopCoroutines)
		{
			if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Send(mb, "OnDisable"); }
			if (stopCoroutines) StopCoroutines(c => c.m_Owner == mb);
		}

		internal static IEnumerable<GameObject> PreOrder(GameObject go)
		{
			yield return go;
			foreach (Transform c in go.transform.m_Children.ToList())
				foreach (GameObject g in PreOrder(c.gameObject)) yield return g;
		}

		internal static IEnumerable<GameObject> AllGameObjects() { return Roots.ToList().SelectMany(r => PreOrder(r.gameObject)); }

		// An object (and its children) became active or inactive in the hierarchy.
		internal static void ActivateTree(GameObject go, bool activate)
		{
			foreach (GameObject g in PreOrder(go).ToList())
			{
				if (activate)
				{
					foreach (Component c in g.m_Components.ToList())
						if (g.activeInHierarchy) ActivateComponent(c);
				}
				else foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToList()) DeactivateComponent(mb, true);
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj) || !s_Destroying.Add(obj)) return;
			try
			{
				switch (obj)
				{
					case GameObject go:
						var all = PreOrder(go).ToList();
						foreach (GameObject g in all)
							foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToList()) DeactivateComponent(mb, true);
						foreach (GameObject g in all)
							foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToList())
								if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
						go.transform.Detach();
						foreach (GameObject g in all)
						{
							foreach (Component c in g.m_Components) Forget(c);
							g.m_Destroyed = true;
						}
						break;
					case Transform t:
						Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
						break;
					case Component c:
						if (c is MonoBehaviour b)
						{
							DeactivateComponent(b, true);
							if (b.m_Awoken) Send(b, "OnDestroy");
						}
						Forget(c);
						c.gameObject?.m_Components.Remove(c);
						break;
					case ScriptableObject so:
						Send(so, "OnDisable");
						Send(so, "OnDestroy");
						so.m_Destroyed = true;
						s_Scriptables.Remove(so);
						break;
					default:
						obj.m_Destroyed = true;
						break;
				}
			}
			finally { s_Destroying.Remove(obj); }
		}

		static void Forget(Component c)
		{
			c.m_Destroyed = true;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(co => co.m_Owner == mb);
				s_Invokes.RemoveAll(i => i.Owner == mb);
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			IEnumerable<Object> found = Enumerable.Empty<Object>();
			var active = AllGameObjects().Where(g => g.activeInHierarchy).ToList();
			if (type.IsAssignableFrom(typeof(GameObject))) found = found.Concat(active);
			found = found.Concat(active.SelectMany(g => g.Live).Where(type.IsInstanceOfType));
			found = found.Concat(s_Scriptables.Where(s => !s.m_Destroyed && type.IsInstanceOfType(s)));
			return found;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (Coroutine co in s_Coroutines.Where(c => which(c)).ToList())
			{
				co.m_Done = true;
				s_Coroutines.Remove(co);
			}
		}

		// Runs the coroutine until it yields something to wait for, or ends.
		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
				if (co.m_Done) return;
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				co.m_Wait = y;
				switch (y)
				{
					case IEnumerator nested:
						co.m_Wait = null;
						co.m_Stack.Push(nested);
						continue;
					case Coroutine other:
						if (other.m_Done) continue;
						other.m_Waiters.Add(co);
						return;
					case WaitForEndOfFrame _:
						co.m_WaitStamp = s_EndOfFramePass;
						return;
					case WaitForFixedUpdate _:
						co.m_WaitStamp = s_FixedCount;
						return;
					case WaitForSeconds w:
						co.m_ResumeAt = Time.s_Time + w.m_Seconds;
						co.m_WaitStamp = Time.s_FrameCount;
						return;
					default:
						co.m_WaitStamp = Time.s_FrameCount;
						return;
				}
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			s_Coroutines.Remove(co);
			foreach (Coroutine w in co.m_Waiters.ToList())
				if (!w.m_Done && w.m_Wait == co) Advance(w);
			co.m_Waiters.Clear();
		}

		static bool ReadyAfterUpdate(Coroutine c)
		{
			switch (c.m_Wait)
			{
				case WaitForEndOfFrame _: case WaitForFixedUpdate _: return false;
				case Coroutine other: return other.m_Done;
				case WaitForSeconds _: return c.m_WaitStamp < Time.s_FrameCount && Time.s_Time + Epsilon >= c.m_ResumeAt;
				case AsyncOperation op: return op.isDone;
				default: return c.m_WaitStamp < Time.s_FrameCount;
			}
		}

		static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine co in s_Coroutines.ToList())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) { StopCoroutines(c => c == co); continue; }
				if (ready(co)) Advance(co);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_Invokes.Add(new Invocation { Owner = owner, Method = method, Due = Time.s_Time + time, Rate = rate });
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_Invokes.ToList())
			{
				if (!s_Invokes.Contains(inv)) continue;
				if (inv.Owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
				if (Time.s_Time + Epsilon < inv.Due) continue;
				if (inv.Rate > 0f) inv.Due += inv.Rate;
				else s_Invokes.Remove(inv);
				MethodInfo m = FindMethod(inv.Owner.GetType(), inv.Method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + inv.Owner.GetType().Name + "." + inv.Method + " couldn't be called.");
				else Call(inv.Owner, m, null);
			}
		}
	}

	public static class Time
	{
		internal static double s_Time, s_UnscaledTime, s_FixedTime;
		internal static float s_DeltaTime, s_UnscaledDeltaTime, s_SmoothDeltaTime, s_TimeScale = 1f, s_FixedDeltaTime = 0.02f, s_CaptureDeltaTime;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;

		internal static void BeginFrame(float dt)
		{
			if (s_CaptureDeltaTime > 0f) dt = s_CaptureDeltaTime; // a set step stands for real time
			s_FrameCount++;
			s_UnscaledDeltaTime = dt;
			// deltaTime is not limited here: a 2-second frame at timeScale 1 gives deltaTime 2,
			// while Unity caps it at Time.maximumDeltaTime.
			s_DeltaTime = dt * s_TimeScale;
			s_UnscaledTime += dt;
			s_Time += s_DeltaTime;
			s_SmoothDeltaTime = s_FrameCount == 1 ? s_DeltaTime : s_SmoothDeltaTime + (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;
		}
		internal static void ResetTime()
		{
			s_Time = s_UnscaledTime = s_FixedTime = 0;
			s_DeltaTime = s_UnscaledDeltaTime = s_SmoothDeltaTime = 0f;
			s_TimeScale = 1f; s_FixedDeltaTime = 0.02f; s_CaptureDeltaTime = 0f; s_FrameCount = 0; s_InFixedStep = false;
		}

		public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }
		public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledTime { get { return (float)s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float timeScale
		{
			get { return s_TimeScale; }
			set { if (value < 0f) throw new ArgumentException("Time.timeScale is out of range. Needs to be between 0 and 100."); s_TimeScale = value; }
		}
		public static int frameCount { get { return s_FrameCount; } }
		/// <summary>When above 0, every later frame advances by this step whatever real time passed (0 gives real time back).</summary>
		public static float captureDeltaTime { get { return s_CaptureDeltaTime; } set { s_CaptureDeltaTime = value; } }
		/// <summary>Here: the unscaled time that Engine.Step has advanced (so that runs are repeatable).</summary>
		public static float fixedTime { get { return (float)s_FixedTime; } }
	}
}
