// The start. In the game, Unity loads the scene and calls the scripts; here this program does that part and no more:
// it builds the objects that the scene holds (listed as data in scene.json), runs the engine stand-in's frame loop
// at a fixed frame time for the seconds given as its argument, sends OnApplicationQuit and ends.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

static class Program
{
	const float FrameTime = 1f / 30f;

	static int Main(string[] args)
	{
		var seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30f;
		var game = typeof(AnimatableSortingOrder).Assembly;
		Engine.Start(game);
		BuildScene(Path.Combine(AppContext.BaseDirectory, "scene.json"), game);
		Engine.Run(seconds, FrameTime);
		Engine.Quit();
		Debug.Log($"Quit after {Time.frameCount} frames, {Time.time:0.0} s of game time");
		return 0;
	}

	/// <summary>Creates the scene's objects in order: name, tag, parent, active flag, and components with their serialized fields.</summary>
	static void BuildScene(string file, System.Reflection.Assembly game)
	{
		foreach (JObject o in JObject.Parse(File.ReadAllText(file))["objects"])
		{
			var go = new GameObject((string)o["name"]);
			go.SetActive(false);
			if (o["tag"] != null) go.tag = (string)o["tag"];
			if (o["parent"] != null) go.transform.SetParent(GameObject.Find((string)o["parent"]).transform, false);
			foreach (JObject c in o["components"] ?? new JArray())
			{
				var name = (string)c["type"];
				var type = game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name)
					?? throw new InvalidOperationException("scene.json: no type " + name);
				var component = go.GetComponent(type) ?? go.AddComponent(type);
				if (c["fields"] != null) JsonUtility.FromJsonOverwrite(c["fields"].ToString(), component);
			}
			go.SetActive((bool?)o["active"] ?? true);
		}
	}
}
