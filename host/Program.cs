// The start. In the game, Unity loads the scene and calls the scripts; here this program does that part and no more:
// it builds the objects that the scene holds (listed as data in scene.json), runs the engine stand-in's frame loop
// at a fixed frame time for the seconds given as its argument, sends OnApplicationQuit and ends. The stand-in of the
// game's profile server runs beside it, on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1f / 30f;

	static int Main(string[] args)
	{
		var seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30f;
		var game = typeof(AnimatableSortingOrder).Assembly;
		Engine.Start(game);
		// The game's profile server is not part of this code: its stand-in runs on this machine, at ServerConfig's address.
		using var server = new GameServer.ProfileServer(new Uri(Mimenia.SDK.Networking.ServerConfig.uServer).Port,
			Path.Combine(Engine.DataFolder, "server"));
		BuildScene();
		Engine.Run(seconds, FrameTime);
		var player = Mimenia.SDK.Player.Current;
		if (player)
			Debug.Log($"Player: level {player.level}, {(int)player.Items.Coins.Count} coins, {(int)player.Items.Gems.Count} gems, "
				+ $"{(int)player.Items.Experience.Count} experience, {player.Entities.GetEntities().Count} entities, last saved {player.LastSave:u}");
		Engine.Quit();
		Debug.Log($"Quit after {Time.frameCount} frames, {Time.time:0.0} s of game time");
		return 0;
	}

	/// <summary>What Unity's scene load does: the GUI, then the objects of scene.json. Tests start from here too.</summary>
	public static void BuildScene()
	{
		Mimenia.SDK.GUI.SceneParts.BuildGUI();
		BuildScene(Path.Combine(AppContext.BaseDirectory, "scene.json"), typeof(AnimatableSortingOrder).Assembly);
	}

	/// <summary>Creates the scene's objects in order: name, tag, parent, active flag, and components with their serialized fields.
	/// A field that refers to an object gets it once every object exists: a scene object by its name (the component of the
	/// field's type on it), a database entry by its id, other assets by their Resources path; a list gets one for each.</summary>
	static void BuildScene(string file, Assembly game)
	{
		var named = new Dictionary<string, GameObject>();
		var references = new List<(Component, JObject)>();
		var objects = new List<(GameObject, bool)>();
		foreach (JObject o in JObject.Parse(File.ReadAllText(file))["objects"])
		{
			var go = new GameObject((string)o["name"]);
			go.SetActive(false);
			if (o["tag"] != null) go.tag = (string)o["tag"];
			if (o["parent"] != null) go.transform.SetParent(named[(string)o["parent"]].transform, false);
			foreach (JObject c in o["components"] ?? new JArray())
			{
				var name = (string)c["type"];
				var type = game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name)
					?? throw new InvalidOperationException("scene.json: no type " + name);
				var component = go.GetComponent(type) ?? go.AddComponent(type);
				if (c["fields"] != null) JsonUtility.FromJsonOverwrite(c["fields"].ToString(), component);
				if (c["fields"] != null) references.Add((component, (JObject)c["fields"]));
			}
			named[go.name] = go;
			// A child wakes with its root, as in Unity's hierarchy.
			if (o["parent"] != null)
				go.SetActive((bool?)o["active"] ?? true);
			else
				objects.Add((go, (bool?)o["active"] ?? true));
		}
		// As Unity's scene load: each object wakes with its fields and references set, in order (the databases first).
		foreach (var (go, active) in objects)
		{
			foreach (var (component, fields) in references.Where(r => r.Item1.transform.root == go.transform))
				Resolve(component, fields, named);
			go.SetActive(active);
		}
	}

	/// <summary>Sets the references that the fields give, in the target and in the serializable classes it holds.</summary>
	static void Resolve(object target, JObject fields, Dictionary<string, GameObject> named)
	{
		foreach (var field in fields)
		{
			FieldInfo info = null;
			for (var t = target.GetType(); info == null && t != null; t = t.BaseType)
				info = t.GetField(field.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			var type = info?.FieldType;
			var element = type == null ? null : type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : type;
			if (element == null || element.IsValueType || element == typeof(string))
				continue;
			var value = info.GetValue(target);
			if (!typeof(UnityEngine.Object).IsAssignableFrom(element))
			{
				// A serializable class, or a list of them, whose fields may refer to objects in turn.
				if (element == type && value != null && field.Value is JObject inner)
					Resolve(value, inner, named);
				else if (element != type && value is IList items && field.Value is JArray jarray)
					for (int i = 0; i < items.Count && i < jarray.Count; i++)
						if (items[i] != null && jarray[i] is JObject item)
							Resolve(items[i], item, named);
				continue;
			}
			if (element == type)
			{
				info.SetValue(target, Reference(field.Value, element, named));
				continue;
			}
			var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
			foreach (var item in field.Value)
				list.Add(Reference(item, element, named));
			if (type.IsArray)
			{
				var array = Array.CreateInstance(element, list.Count);
				list.CopyTo(array, 0);
				info.SetValue(target, array);
			}
			else
				info.SetValue(target, list);
		}
	}

	static UnityEngine.Object Reference(JToken value, Type type, Dictionary<string, GameObject> named)
	{
		if (value.Type == JTokenType.Integer)
			return new Database[] { DataManager.items, DataManager.entities, DataManager.tasks }.Select(d => d?[(int)value]).FirstOrDefault(type.IsInstanceOfType);
		var name = (string)value;
		if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
		{
			if (!named.TryGetValue(name, out var go))
				throw new InvalidOperationException("scene.json: no object " + name);
			return type == typeof(GameObject) ? go : go.GetComponent(type);
		}
		return Resources.Load(name, type);
	}
}
