using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using GameServer;
using Mimenia.SDK;
using Mimenia.SDK.Networking;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
	/// <summary>
	/// What the tests do to start the game as a new start would (they share one process).
	/// </summary>
	internal static class GameStart
	{
		/// <summary>
		/// The shipped resources/ folder, beside tests/.
		/// </summary>
		internal static string Resources([CallerFilePath] string _file = "")
		{
			return Path.Combine(Path.GetDirectoryName(_file), "..", "resources");
		}

		/// <summary>
		/// Population keeps its table of the loaded databases for good; a test that loads them again starts it afresh.
		/// </summary>
		internal static void ForgetPopulation()
		{
			typeof(Population).GetField("infos", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		/// <summary>
		/// No profile loaded before, no scene before; signed out, or signed in as the platform given is.
		/// </summary>
		internal static void NewProcess(ISocialPlatform _platform = null)
		{
			((IDictionary)typeof(ServerDataTransfer).GetField("cached", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			// The quit of the last start.
			Player.IsQuitting = false;
			// Its entities and managers kept their handlers of the level-ups.
			typeof(Player).GetField("OnLevelUp", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// The tutorials that ran in the last start, and what they blocked.
			((IList)typeof(Tutorials).GetField("Active", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			((IDictionary)typeof(GameCamera).GetField("blocks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			((IDictionary)typeof(GameCamera).GetField("allowances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			GameCamera.UpdateRestrictions();
			// What the objects of a scene that went before left in statics: the map objects' collider queue ran on that
			// scene's Map, and its road and footpath kept the profile's "roadPoints"/"pathPoints" for themselves.
			typeof(MapObject).GetField("routine", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			ForgetPopulation();
			((IDictionary)typeof(PlayerData).GetField("CustomSerializers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			// Its profile loader, road and zones kept their handlers of the sign-in and of the taps.
			typeof(SocialManager).GetField("OnLogin", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(GameCamera).GetField("OnClick", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(GameCamera).GetField("OnEmptyClick", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Social.Active = _platform ?? new Local();
			SocialManager.Login();
		}

		/// <summary>
		/// As on another device: nothing saved or cached, signed out.
		/// </summary>
		internal static void NewDevice()
		{
			PlayerPrefs.DeleteAll();
			NewProcess();
		}

		private static bool loadMethodsRan;

		/// <summary>
		/// A new start of the game (signed out unless a platform is given): the start program's scene (host/scene.json with the GUI), run until its
		/// Player is loaded. The tutorial that a new profile starts with is stopped, unless _tutorial.
		/// </summary>
		internal static Player Scene(int _frames = 5, ISocialPlatform _platform = null, bool _tutorial = false)
		{
			NewProcess(_platform);
			Engine.ResourcesFolder = Resources();
			// As the start program: the game's load methods run before the scene is built, once in the process (the
			// handlers that they add to the game's static events stay).
			if (!loadMethodsRan)
				Engine.Start(typeof(Player).Assembly);
			loadMethodsRan = true;
			Program.BuildScene();
			Player player = Load((Player)UnityEngine.Object.FindObjectOfType(typeof(Player)), _frames);
			if (!_tutorial)
			{
				Mimenia.SDK.Tutorial.Tutorial.Existing.ForEach(t => t.Stop());
				// The stopped tutorial's panel goes with it.
				UITutorialInterface.Hide();
				RunUntil(() => !Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<UITutorialInterface>().gameObject.activeSelf);
			}
			return player;
		}

		/// <summary>
		/// The next start of the game on this device: what was saved and the platform's account are kept, all else goes,
		/// and the scene is built again.
		/// </summary>
		internal static Player Restart(int _frames = 5, bool _tutorial = false)
		{
			PlayerPrefs.Save();
			Engine.Reset();
			Engine.DataFolder = Engine.DataFolder;
			return Scene(_frames, Social.Active, _tutorial);
		}

		/// <summary>
		/// Frames go on until done or 10 s of real time (the server's answers take real time).
		/// </summary>
		internal static void RunUntil(Func<bool> _done, float _frame = 0.02f)
		{
			DateTime giveUp = DateTime.Now.AddSeconds(10);
			while (!_done() && DateTime.Now < giveUp)
			{
				Engine.Step(_frame);
				Thread.Sleep(1);
			}
			Assert.True(_done());
		}

		/// <summary>
		/// Runs until the Player is loaded, then some frames more (the first load ends a few frames after Loaded).
		/// </summary>
		internal static Player Load(Player _player, int _frames = 5)
		{
			RunUntil(() => _player.Loaded);
			for (int frame = 0; frame < _frames; frame++)
				Engine.Step(0.02f);
			return _player;
		}

		/// <summary>
		/// The pointer pressed and released over a point of the map, a frame each.
		/// </summary>
		internal static void Tap(Vector3 _world)
		{
			UnityEngine.Input.SetMousePosition(Camera.main.WorldToScreenPoint(_world));
			UnityEngine.Input.SetMouseButton(0, true);
			Engine.Step(0.02f);
			UnityEngine.Input.SetMouseButton(0, false);
			Engine.Step(0.02f);
		}

		/// <summary>
		/// The pointer pressed over a point of the map, moved on by _by (screen pixels) over five frames and released.
		/// </summary>
		internal static void Drag(Vector3 _world, Vector3 _by)
		{
			Vector3 from = Camera.main.WorldToScreenPoint(_world);
			UnityEngine.Input.SetMousePosition(from);
			UnityEngine.Input.SetMouseButton(0, true);
			Engine.Step(0.02f);
			for (int step = 1; step <= 5; step++)
			{
				UnityEngine.Input.SetMousePosition(from + _by * step / 5f);
				Engine.Step(0.02f);
			}
			UnityEngine.Input.SetMouseButton(0, false);
			Engine.Step(0.02f);
		}

		/// <summary>
		/// A click on a window's button as the pointer gives it: only an active, interactable button answers.
		/// </summary>
		internal static void Click(Component _owner, string _button)
		{
			_owner.transform.Find(_button).GetComponent<UnityEngine.UI.Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
		}

		/// <summary>
		/// Whether a static event of the game still holds a handler of a destroyed T.
		/// </summary>
		internal static bool HoldsDestroyed<T>(Type _type, string _event) where T : UnityEngine.Object
		{
			var handlers = (Delegate)_type.GetField(_event, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			return handlers != null && Array.Exists(handlers.GetInvocationList(), d => d.Target is T o && o == null);
		}
	}
}
