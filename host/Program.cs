// The start. In the game, Unity loads the scene and calls the scripts; here this program does that part and no more:
// it builds the objects that the scene holds (listed as data in scene.json), runs the engine stand-in's frame loop
// at a fixed frame time for the seconds given as its argument, sends OnApplicationQuit and ends. The stand-in of the
// game's profile server runs beside it, on this machine.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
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

	/// <summary>Creates the scene's objects in order: name, tag, layer, position, parent, active flag, and components with their serialized
	/// fields (and, with "parts", the blank parts that their prefab would hold).</summary>
	static void BuildScene(string file, System.Reflection.Assembly game)
	{
		foreach (JObject o in JObject.Parse(File.ReadAllText(file))["objects"])
		{
			var go = new GameObject((string)o["name"]);
			go.SetActive(false);
			if (o["tag"] != null) go.tag = (string)o["tag"];
			if (o["layer"] != null) go.layer = (int)o["layer"];
			if (o["position"] != null) go.transform.localPosition = new Vector3((float)o["position"][0], (float)o["position"][1], (float)o["position"][2]);
			if (o["parent"] != null) go.transform.SetParent(GameObject.Find((string)o["parent"]).transform, false);
			foreach (JObject c in o["components"] ?? new JArray())
			{
				var name = (string)c["type"];
				var type = game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name)
					?? throw new InvalidOperationException("scene.json: no type " + name);
				var component = go.GetComponent(type) ?? go.AddComponent(type);
				if (c["fields"] != null) JsonUtility.FromJsonOverwrite(c["fields"].ToString(), component);
				if ((bool?)c["parts"] == true) Mimenia.SDK.GUI.SceneParts.Parts(component);
			}
			go.SetActive((bool?)o["active"] ?? true);
		}
	}
}
