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
		// The platform's account of this device (its sign-in screen is not here): the game signs in with it at start.
		((UnityEngine.SocialPlatforms.Local)Social.Active).SignIn(SystemInfo.deviceUniqueIdentifier, "Player");
		Mimenia.SDK.SocialPlatforms.SocialManager.Login();
		Engine.Run(seconds, FrameTime);
		var player = Mimenia.SDK.Player.Current;
		var grid = Pathfinding.AstarPath.active != null ? Pathfinding.AstarPath.active.astarData.gridGraph : null;
		if (grid != null && Map.instance != null)
			Debug.Log($"Map: grid of {grid.width} x {grid.depth} nodes of {grid.nodeSize}");
		if (AreaManager.instance != null)
			Debug.Log("Zones: " + string.Join(", ", AreaManager.instance.AllAreas.Select(a => $"{a.name} {(a.Unlocked ? "open" : "locked, " + string.Join(" ", a.Price.Select(i => i.Count + " " + i.Data.name)))}")));
		if (Mimenia.SDK.Road.TheRoad.Instance != null)
			Debug.Log($"Road: {Mimenia.SDK.Road.TheRoad.Instance.Points.Count} cells, a tile for {Mimenia.SDK.Road.TheRoad.Instance.RoadBuilder?.Pack.price} coins");
		if (player)
			Debug.Log("Town: " + string.Join(", ", player.Entities.GetEntities().Select(e => e.EntityData.name + (e.ViewObject != null ? " (view at " + e.ViewObjectWorldPosition + ")" : ""))));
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
		BuildScene(Path.Combine(AppContext.BaseDirectory, "scene.json"));
	}

	/// <summary>Creates the scene's objects in order (SceneData's format; "parent" names an object above), each awake once built.</summary>
	static void BuildScene(string file)
	{
		foreach (JObject o in JObject.Parse(File.ReadAllText(file))["objects"])
			SceneData.Build(o, o["parent"] != null ? GameObject.Find((string)o["parent"]).transform : null);
	}
}
