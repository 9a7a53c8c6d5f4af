// Stand-in for UnityEngine's Debug, PlayerPrefs, Application, SystemInfo, Screen, JsonUtility, Resources and TextAsset
// (Unity is not on this machine). Saved data lives in Engine.DataFolder, the game's data files in Engine.ResourcesFolder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// <summary>
		/// Messages go to standard output as "[Warning] text", with "Null" for a null message, and
		/// the context object is always ignored, while Unity keeps it so that clicking the entry in
		/// the editor's console selects that object.
		/// </summary>
		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine("[" + type + "] " + text);
		}
		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			Console.WriteLine("[Exception] " + exception);
		}
		// Lines are drawn in the editor's scene view only: there is none here.
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
	}

	// Kept in memory; read from and written to PlayerPrefs.json in Engine.DataFolder (written on Save and Engine.Quit).
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		static bool s_Loaded;

		static string FilePath { get { return Path.Combine(Engine.DataFolder, "PlayerPrefs.json"); } }
		internal static void Unload() { s_Values.Clear(); s_Loaded = false; }
		internal static void Clear() { s_Values.Clear(); s_Loaded = true; }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Loaded) return s_Values;
				s_Loaded = true;
				s_Values.Clear();
				if (!File.Exists(FilePath)) return s_Values;
				foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
				{
					var kind = (JObject)p.Value;
					if (kind["int"] != null) s_Values[p.Name] = (int)kind["int"];
					else if (kind["float"] != null) s_Values[p.Name] = (float)kind["float"];
					else if (kind["string"] != null) s_Values[p.Name] = (string)kind["string"];
				}
				return s_Values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save()
		{
			var o = new JObject();
			foreach (var p in Values)
				o[p.Key] = new JObject { [p.Value is int ? "int" : p.Value is float ? "float" : "string"] = JToken.FromObject(p.Value) };
			Directory.CreateDirectory(Engine.DataFolder);
			File.WriteAllText(FilePath, o.ToString());
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
		PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
		Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
		Hungarian = 18, Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24,
		Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31,
		Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
		ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
	}

	public static class Application
	{
		public static event Action quitting;
		internal static void RaiseQuitting() { quitting?.Invoke(); }

		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}
		/// <summary>
		/// Always true here, while Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }

		static string Folder(string name)
		{
			string path = Path.Combine(Engine.DataFolder, name);
			Directory.CreateDirectory(path);
			return path;
		}
		/// <summary>
		/// A "persistent" folder under Engine.DataFolder, created on each read, rather than the
		/// platform's usual per-user location that Unity picks.
		/// </summary>
		public static string persistentDataPath { get { return Folder("persistent"); } }

		// Player settings: the start program may set them.
		public static string version { get; set; } = "1.0";
		public static string companyName { get; set; } = "DefaultCompany";
		public static string productName { get; set; } = "Game";
		/// <summary>
		/// Built here from companyName and productName, so the defaults give
		/// "com.DefaultCompany.Game", while Unity reads the bundle identifier as its own player
		/// setting.
		/// </summary>
		public static string identifier { get { return "com." + companyName + "." + productName; } }
		[Obsolete("bundleIdentifier is deprecated. Please use identifier instead.")]
		public static string bundleIdentifier { get { return identifier; } }

		static NetworkReachability? s_Reachability;
		/// <summary>From the machine's network interfaces, unless the start program or a test sets it.</summary>
		public static NetworkReachability internetReachability
		{
			get
			{
				if (s_Reachability.HasValue) return s_Reachability.Value;
				return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			}
			set { s_Reachability = value; }
		}

		public static void Quit() { Engine.s_QuitRequested = true; }
		/// <summary>No browser or store app here: the address is logged.</summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		/// <summary>
		/// The exit code is ignored here, while Unity passes it to the operating system when a
		/// standalone player exits.
		/// </summary>
		public static void Quit(int exitCode) { Quit(); }
		[Obsolete("Application.ExternalCall is deprecated.")]
		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("Application.ExternalCall: " + functionName + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null")) + ")");
		}
	}

	public static class SystemInfo
	{
		internal static string s_DeviceId;
		/// <summary>Made once per data folder and kept there.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId != null) return s_DeviceId;
				string path = Path.Combine(Engine.DataFolder, "device-id.txt");
				if (File.Exists(path)) return s_DeviceId = File.ReadAllText(path).Trim();
				s_DeviceId = Guid.NewGuid().ToString("N");
				Directory.CreateDirectory(Engine.DataFolder);
				File.WriteAllText(path, s_DeviceId);
				return s_DeviceId;
			}
		}
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + Environment.MachineName; } }
		/// <summary>
		/// Megabytes of memory the .NET garbage collector counts as available, which a process or
		/// container limit can make smaller than the machine's RAM that Unity reports.
		/// </summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

	// The window: its size is set by the start program (SetResolution).
	public static class Screen
	{
		static int s_Width = 1280, s_Height = 720;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get; set; } = 96f;
		public static bool fullScreen { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
		/// <summary>
		/// Width, height and fullScreen change at once here, while Unity applies a new resolution
		/// only once the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; fullScreen = fullscreen; }
	}

	// Serializes what Unity serializes: public and [SerializeField] fields (no properties) of serializable types.
	public static class JsonUtility
	{
		// With references, fields that hold Objects are read too (SceneData gives them a converter).
		internal sealed class FieldResolver : DefaultContractResolver
		{
			readonly bool m_References;
			public FieldResolver(bool references = false) { m_References = references; }
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
					members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => Serialized(f) && Serializable(f.FieldType, 0, m_References)));
				return members;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
			protected override JsonContract CreateContract(Type objectType)
			{
				if (objectType.IsPrimitive || objectType == typeof(string) || objectType.IsEnum || objectType.IsArray || IsList(objectType))
					return base.CreateContract(objectType);
				JsonObjectContract c = CreateObjectContract(objectType);
				// As Unity does, a class without a parameterless constructor is made without running one.
				if (!objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				{
					c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
					c.DefaultCreatorNonPublic = false;
				}
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					c.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					c.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return c;
			}
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}
		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool Serializable(Type t, int depth, bool references = false)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t) || depth > 10) return references && depth <= 10 && typeof(Object).IsAssignableFrom(t);
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), depth + 1, references);
			if (IsList(t)) return Serializable(t.GetGenericArguments()[0], depth + 1, references);
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract;
		}

		static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			Culture = CultureInfo.InvariantCulture,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var sb = new StringBuilder();
			using (var w = new JsonTextWriter(new StringWriter(sb, CultureInfo.InvariantCulture)))
			{
				w.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
				w.Indentation = 4;
				JsonSerializer.Create(s_Settings).Serialize(w, obj);
			}
			return sb.ToString();
		}
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			return JsonConvert.DeserializeObject(json, type, s_Settings);
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
			JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text
		{
			get
			{
				bool bom = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF;
				return bom ? Encoding.UTF8.GetString(m_Bytes, 3, m_Bytes.Length - 3) : Encoding.UTF8.GetString(m_Bytes);
			}
		}
		public override string ToString() { return text; }
	}

	// Loads from Engine.ResourcesFolder: text files as TextAsset, JSON into ScriptableObjects, a prefab's JSON (SceneData's
	// format) into a GameObject kept out of the scene under an inactive holder, as an asset; art is a blank placeholder
	// named after its path.
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static GameObject s_Prefabs;
		static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

		static string FindFile(string path)
		{
			string full = Path.Combine(Engine.ResourcesFolder, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == file && !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			if (s_Cache.TryGetValue(key, out Object cached) && cached) return cached;
			Object loaded = LoadUncached(path, systemTypeInstance);
			if (loaded != null) s_Cache[key] = loaded;
			return loaded;
		}

		static Object LoadUncached(string path, Type type)
		{
			string file = FindFile(path);
			string name = Path.GetFileName(path);
			if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
			{
				if (file == null || Path.GetExtension(file) != ".json") return null;
				if (!s_Prefabs) { s_Prefabs = new GameObject("Prefabs", typeof(Transform), false); s_Prefabs.SetActive(false); }
				GameObject prefab = SceneData.Build(JObject.Parse(File.ReadAllText(file)), s_Prefabs.transform, false);
				prefab.name = name;
				return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
			}
			bool text = file != null && s_TextExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());
			// Asked for plain Object, a file whose extension is not in s_TextExtensions gives null
			// here, while Unity returns the imported asset, such as a texture.
			if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type))
				return file != null && (text || type != typeof(Object)) ? new TextAsset(File.ReadAllBytes(file)) { name = name } : null;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (file == null) return null;
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				if (so == null) return null;
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
				so.name = name;
				return so;
			}
			// A sprite comes with its (blank) texture, as an imported one does.
			Object art = type == typeof(Sprite) ? Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)) : Object.CreateBlank(type);
			art.name = name;
			return art;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Engine.ResourcesFolder, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
				.Select(f => Path.GetRelativePath(Engine.ResourcesFolder, Path.ChangeExtension(f, null)).Replace('\\', '/'))
				.Distinct().Select(p => Load(p, systemTypeInstance)).Where(o => o != null).ToArray();
		}
	}
}
