// Stand-in for UnityEngine.SceneManagement (Unity is not on this machine). There are no scene files here: the game runs in
// the one scene that it starts in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene : IEquatable<Scene>
	{
		internal int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }
		SceneManager.SceneData Data { get { return SceneManager.Find(m_Handle); } }

		public int handle { get { return m_Handle; } }
		public string name { get { return Data?.Name; } }
		public string path { get { return Data?.Path; } }
		public bool isLoaded { get { return Data?.Loaded ?? false; } }
		public GameObject[] GetRootGameObjects()
		{
			int h = m_Handle;
			return Engine.Roots.Select(t => t.gameObject).Where(g => SceneManager.SceneOf(g).m_Handle == h).ToArray();
		}
		public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }

		public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
		public override bool Equals(object other) { return other is Scene s && Equals(s); }
		public override int GetHashCode() { return m_Handle; }
		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
		public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
	}

	public static class SceneManager
	{
		internal sealed class SceneData { public int Handle; public string Name, Path; public int BuildIndex; public bool Loaded = true; }

		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<SceneData> s_All = new List<SceneData>();
		static readonly List<string> s_BuildScenes = new List<string>();
		static readonly SceneData s_DontDestroy = new SceneData { Handle = -1, Name = "DontDestroyOnLoad", Path = "DontDestroyOnLoad", BuildIndex = -1 };
		static int s_NextHandle;
		static SceneData s_Active;
		internal const string FirstSceneName = "Main";

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		/// <summary>
		/// Nothing here raises this event, while Unity raises it whenever the active scene changes.
		/// </summary>
		public static event Action<Scene, Scene> activeSceneChanged;

		static SceneManager() { ResetScenes(); }

		internal static void ResetScenes()
		{
			s_Loaded.Clear(); s_All.Clear(); s_BuildScenes.Clear();
			s_Active = NewScene(FirstSceneName);
			s_Loaded.Add(s_Active);
		}
		static SceneData NewScene(string name)
		{
			if (!s_BuildScenes.Contains(name)) s_BuildScenes.Add(name);
			var d = new SceneData { Handle = ++s_NextHandle, Name = name, Path = "Assets/Scenes/" + name + ".unity", BuildIndex = s_BuildScenes.IndexOf(name) };
			s_All.Add(d);
			return d;
		}
		internal static SceneData Find(int handle)
		{
			return handle == -1 ? s_DontDestroy : s_All.FirstOrDefault(s => s.Handle == handle);
		}
		internal static Scene SceneOf(GameObject go)
		{
			GameObject root = go.transform.root.gameObject;
			if (root.m_DontDestroyOnLoad) return new Scene(-1);
			if (Find(root.m_SceneHandle)?.Loaded != true) root.m_SceneHandle = s_Active.Handle;
			return new Scene(root.m_SceneHandle);
		}
		internal static int ActiveHandle { get { return s_Active.Handle; } }

		public static int sceneCount { get { return s_Loaded.Count; } }
		public static Scene GetActiveScene() { return new Scene(s_Active.Handle); }
		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= s_Loaded.Count) throw new ArgumentException("Invalid scene index: " + index);
			return new Scene(s_Loaded[index].Handle);
		}
		public static Scene GetSceneByName(string name)
		{
			SceneData d = s_Loaded.FirstOrDefault(s => s.Name == name || s.Path == name);
			return new Scene(d?.Handle ?? 0);
		}

		internal static void RaiseFirstSceneLoaded() { sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); }
	}
}
