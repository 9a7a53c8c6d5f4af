using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the game's databases and level table. A scene object: on Awake it reads them from the data
/// files under Resources/Databases (Items, Entities, Tasks, Levels, Bank). In the files, an entry or item
/// kind is referred to by its id, art by its Resources path, and an entry's component settings are
/// listed under "settings" with their "component" and "type" (a part of them that is an object of its own, such as a
/// filter's data, is written in place with its "type"). Every frame it updates the databases'
/// components (the entities' per-frame and per-second component updates).
/// </summary>
public class DataManager : MonoBehaviour
{
    public static ItemDatabase items;
    public static EntityDatabase entities;
    public static TaskDatabase tasks;
    public static PlayerExperience levelData;

    public const string Folder = "Databases/";

    private static readonly List<Database> loaded = new List<Database>();

    private void Awake()
    {
        levelData = GetComponent<PlayerExperience>();
        if (levelData == null) levelData = gameObject.AddComponent<PlayerExperience>();
        Load();
    }

    private void Update()
    {
        foreach (Database db in loaded)
            foreach (iComponent component in db.Components.GetComponents())
                component.Update();
    }

    public static void Load()
    {
        loaded.Clear();
        var files = new Dictionary<Object, JObject>();
        items = Create<ItemDatabase, ItemData>("Items", files);
        entities = Create<EntityDatabase, EntityData>("Entities", files);
        tasks = Create<TaskDatabase, TaskData>("Tasks", files);

        // References between entries resolve once every entry exists.
        foreach (var pair in files)
        {
            var settings = pair.Value["settings"] as JArray;
            pair.Value.Remove("settings");
            Serializer.Populate(pair.Value.CreateReader(), pair.Key);
            if (settings != null) AddSettings((DatabaseEntry)pair.Key, settings);
        }

        // The components that the entity categories name all exist from the start, each ready for its
        // entities' data to subscribe (ComponentBase.Init); Update runs them every frame.
        foreach (var set in entities.categorySettings) EntityConnections.CategoryComponentList(set.category);
        foreach (Database db in loaded)
            foreach (iComponent component in db.Components.GetComponents())
                component.Init();

        TextAsset bank = Resources.Load<TextAsset>(Folder + "Bank");
        if (bank != null) Mimenia.SDK.IAP.BankBundles.bundles = JArray.Parse(bank.text).ToObject<List<Mimenia.SDK.IAP.VirtualGood>>(Serializer);

        if (levelData != null)
        {
            TextAsset levels = Resources.Load<TextAsset>(Folder + "Levels");
            if (levels != null) Serializer.Populate(new JsonTextReader(new System.IO.StringReader(levels.text)), levelData);
        }
    }

    private static TDatabase Create<TDatabase, TEntry>(string _file, Dictionary<Object, JObject> _files)
        where TDatabase : Database where TEntry : DatabaseEntry
    {
        TDatabase db = ScriptableObject.CreateInstance<TDatabase>();
        db.name = typeof(TDatabase).Name;
        loaded.Add(db);
        TextAsset text = Resources.Load<TextAsset>(Folder + _file);
        if (text == null)
        {
            Debug.LogError("Database file " + Folder + _file + " not found");
            return db;
        }

        JObject data = JObject.Parse(text.text);
        var entries = data["entries"] as JArray;
        data.Remove("entries");
        _files.Add(db, data);
        if (entries == null) return db;

        foreach (JObject e in entries)
        {
            TEntry entry = ScriptableObject.CreateInstance<TEntry>();
            entry.id = (int)e["id"];
            entry.name = (string)e["name"] ?? entry.id.ToString();
            entry.Owner = db;
            db.entries.Add(entry);
            _files.Add(entry, e);
        }
        return db;
    }

    private static void AddSettings(DatabaseEntry _entry, JArray _settings)
    {
        foreach (JObject s in _settings)
        {
            Type componentType = FindType((string)s["component"]), settingsType = FindType((string)s["type"]);
            if (componentType == null || settingsType == null)
            {
                Debug.LogError(_entry.name + ": settings " + s["type"] + " of " + s["component"] + " are not in the build");
                continue;
            }
            var component = _entry.Owner.Components.RequestComponent(componentType);
            var settings = ScriptableObject.CreateInstance(settingsType);
            s.Remove("component");
            s.Remove("type");
            Serializer.Populate(s.CreateReader(), settings);
            _entry.AddSettings((iComponentSettings)settings, component);
        }
    }

    private static Type FindType(string _name)
    {
        foreach (Type type in typeof(DataManager).Assembly.GetTypes())
            if (type.Name == _name || type.FullName == _name)
                return type;
        return null;
    }

    private static DatabaseEntry FindEntry(Type _type, int _id)
    {
        // The last database first: a reference of no one kind (a filter's entries) names a task.
        for (int i = loaded.Count - 1; i >= 0; i--)
        {
            DatabaseEntry e = loaded[i][_id];
            if (e != null && _type.IsInstanceOfType(e)) return e;
        }
        Debug.LogError(_type.Name + " " + _id + " not found");
        return null;
    }

    private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new FieldResolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        Culture = CultureInfo.InvariantCulture,
        Converters = { new ObjectReference(), new ProtectedValueReader() }
    });

    /// <summary>
    /// Fields as Unity serializes them: public or [SerializeField], not [NonSerialized], of the game's own types.
    /// </summary>
    private sealed class FieldResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type _type)
        {
            var members = new List<MemberInfo>();
            for (Type t = _type; t != null && (t.Assembly != typeof(Object).Assembly || t.IsValueType) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        members.Add(f);
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo _member, MemberSerialization _serialization)
        {
            JsonProperty p = base.CreateProperty(_member, _serialization);
            p.Readable = p.Writable = true;
            return p;
        }

        protected override JsonContract CreateContract(Type _type)
        {
            if (_type.IsPrimitive || _type == typeof(string) || _type.IsEnum || _type.IsArray
                || (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>)))
                return base.CreateContract(_type);
            return CreateObjectContract(_type);
        }
    }

    /// <summary>
    /// A database entry by its id, other assets (art) by their Resources path.
    /// </summary>
    private sealed class ObjectReference : JsonConverter
    {
        public override bool CanConvert(Type _type) => typeof(Object).IsAssignableFrom(_type);

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader _reader, Type _type, object _existing, JsonSerializer _serializer)
        {
            JToken token = JToken.Load(_reader);
            if (token.Type == JTokenType.Integer && typeof(DatabaseEntry).IsAssignableFrom(_type))
                return FindEntry(_type, (int)token);
            if (token.Type == JTokenType.String)
                return Resources.Load((string)token, _type);
            // A part kept inside the entry (filter data): its own fields, of the class its "type" names.
            if (token is JObject part && typeof(ScriptableObject).IsAssignableFrom(_type))
            {
                var made = ScriptableObject.CreateInstance(FindType((string)part["type"]) ?? _type);
                part.Remove("type");
                _serializer.Populate(part.CreateReader(), made);
                (made as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                return made;
            }
            return _existing;
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter _writer, object _value, JsonSerializer _serializer)
        {
            throw new NotSupportedException();
        }
    }

    private sealed class ProtectedValueReader : JsonConverter
    {
        public override bool CanConvert(Type _type) => _type == typeof(ProtectedValue);

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader _reader, Type _type, object _existing, JsonSerializer _serializer)
        {
            return new ProtectedValue(Convert.ToInt32(_reader.Value, CultureInfo.InvariantCulture));
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter _writer, object _value, JsonSerializer _serializer)
        {
            throw new NotSupportedException();
        }
    }
}
