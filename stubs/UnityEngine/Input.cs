// Stand-in for UnityEngine's Input, KeyCode, Touch and TouchPhase (Unity is not on this machine).
// There is no device here: the start program or a test sets the state through the extra Set... methods below
// (not Unity API); each Engine.Step samples it, so Down/Up are true during the one frame in which the change is seen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	/// <summary>
	/// Only these five properties exist here, while Unity's Touch also carries pressure, radius,
	/// tapCount, type and other fields.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		const int Buttons = 7;
		static Vector3 s_MousePosition, s_FrameMouse, s_PrevFrameMouse;
		static readonly bool[] s_Held = new bool[Buttons], s_PressEdge = new bool[Buttons], s_ReleaseEdge = new bool[Buttons];
		static readonly bool[] s_FrameHeld = new bool[Buttons], s_FrameDown = new bool[Buttons], s_FrameUp = new bool[Buttons];
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeyPress = new HashSet<KeyCode>(), s_KeyRelease = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_FrameKeys = new HashSet<KeyCode>(), s_FrameKeysDown = new HashSet<KeyCode>(), s_FrameKeysUp = new HashSet<KeyCode>();
		static Touch[] s_Touches = new Touch[0], s_FrameTouches = new Touch[0];
		static Dictionary<int, Touch> s_PrevTouches = new Dictionary<int, Touch>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Vector2 s_PendingScroll, s_FrameScroll;

		// ---- setters for the start program and tests (not Unity API) ----
		public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !s_Held[button]) s_PressEdge[button] = true;
			if (!pressed && s_Held[button]) s_ReleaseEdge[button] = true;
			s_Held[button] = pressed;
		}
		/// <summary>Adds to the scroll wheel movement seen by the next frame.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && s_Keys.Add(key)) s_KeyPress.Add(key);
			if (!pressed && s_Keys.Remove(key)) s_KeyRelease.Add(key);
		}
		/// <summary>The fingers now on the screen (fingerId, position). Phases Began/Moved/Stationary are worked out per frame,
		/// and a finger that is no longer given is reported Ended for one frame. A given Ended or Canceled phase is kept.</summary>
		/// <summary>Sets the value that GetAxis/GetAxisRaw return for an axis (added to what the keys and mouse give).</summary>
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

		internal static void ResetState()
		{
			s_MousePosition = s_FrameMouse = s_PrevFrameMouse = Vector3.zero;
			Array.Clear(s_Held, 0, Buttons); Array.Clear(s_PressEdge, 0, Buttons); Array.Clear(s_ReleaseEdge, 0, Buttons);
			Array.Clear(s_FrameHeld, 0, Buttons); Array.Clear(s_FrameDown, 0, Buttons); Array.Clear(s_FrameUp, 0, Buttons);
			s_Keys.Clear(); s_KeyPress.Clear(); s_KeyRelease.Clear();
			s_FrameKeys.Clear(); s_FrameKeysDown.Clear(); s_FrameKeysUp.Clear();
			s_Touches = new Touch[0]; s_FrameTouches = new Touch[0]; s_PrevTouches.Clear();
			s_Axes.Clear(); s_PendingScroll = s_FrameScroll = Vector2.zero;
		}

		internal static void BeginFrame()
		{
			for (int i = 0; i < Buttons; i++)
			{
				s_FrameHeld[i] = s_Held[i]; s_FrameDown[i] = s_PressEdge[i]; s_FrameUp[i] = s_ReleaseEdge[i];
				s_PressEdge[i] = s_ReleaseEdge[i] = false;
			}
			s_PrevFrameMouse = s_FrameMouse;
			s_FrameMouse = s_MousePosition;
			s_FrameKeys = new HashSet<KeyCode>(s_Keys); s_FrameKeysDown = new HashSet<KeyCode>(s_KeyPress); s_FrameKeysUp = new HashSet<KeyCode>(s_KeyRelease);
			s_KeyPress.Clear(); s_KeyRelease.Clear();
			s_FrameScroll = s_PendingScroll;
			s_PendingScroll = Vector2.zero;

			var frame = new List<Touch>();
			var now = new Dictionary<int, Touch>();
			foreach (Touch given in s_Touches)
			{
				Touch t = given;
				t.deltaTime = Time.unscaledDeltaTime;
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { frame.Add(t); continue; }
				if (s_PrevTouches.TryGetValue(t.fingerId, out Touch prev))
				{
					t.deltaPosition = t.position - prev.position;
					t.phase = t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
				}
				else
				{
					t.phase = TouchPhase.Began;
					t.deltaPosition = Vector2.zero;
				}
				frame.Add(t);
				now[t.fingerId] = t;
			}
			foreach (Touch prev in s_PrevTouches.Values)
				if (!now.ContainsKey(prev.fingerId) && !frame.Any(t => t.fingerId == prev.fingerId))
				{
					Touch ended = prev;
					ended.phase = TouchPhase.Ended;
					ended.deltaPosition = Vector2.zero;
					ended.deltaTime = Time.unscaledDeltaTime;
					frame.Add(ended);
				}
			s_PrevTouches = now;
			s_FrameTouches = frame.ToArray();
			s_Touches = s_Touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled).ToArray();
		}

		// ---- Unity API ----
		public static Vector3 mousePosition { get { return s_FrameMouse; } }
		/// <summary>
		/// This always gives true here, while Unity reports whether a mouse is actually present.
		/// </summary>
		public static bool mousePresent { get { return true; } }
		public static int touchCount { get { return s_FrameTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_FrameTouches.Clone(); } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_FrameTouches.Length) throw new ArgumentException("Index out of bounds.");
			return s_FrameTouches[index];
		}

		static bool Valid(int button)
		{
			if (button < 0 || button >= Buttons) throw new ArgumentException("Invalid mouse button index.");
			return true;
		}
		public static bool GetMouseButton(int button) { return Valid(button) && s_FrameHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return Valid(button) && s_FrameDown[button]; }
		public static bool GetMouseButtonUp(int button) { return Valid(button) && s_FrameUp[button]; }

		public static bool GetKey(KeyCode key) { return MouseKey(key, s_FrameHeld) ?? s_FrameKeys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return MouseKey(key, s_FrameDown) ?? s_FrameKeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return MouseKey(key, s_FrameUp) ?? s_FrameKeysUp.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		static bool? MouseKey(KeyCode key, bool[] state)
		{
			return key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 ? state[key - KeyCode.Mouse0] : (bool?)null;
		}
		static KeyCode KeyFromName(string name)
		{
			string n = (name ?? "").Trim().ToLowerInvariant();
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.KeypadEnter;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left cmd": return KeyCode.LeftCommand;
				case "right cmd": return KeyCode.RightCommand;
			}
			if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode key)) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool anyKeyDown { get { return s_FrameKeysDown.Count > 0 || s_FrameDown.Any(b => b); } }

		// The default buttons and axes of Unity's input settings.
		static KeyCode[] ButtonKeys(string name)
		{
			// The button names and their keys are fixed here and cover only keyboard and mouse.
			// Unity reads buttons from the project's Input settings, which a project can change,
			// and its default entries also map joystick buttons.
			switch (name)
			{
				case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
				case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
				case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
				case "Jump": return new[] { KeyCode.Space };
				case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter };
				case "Cancel": return new[] { KeyCode.Escape };
				default: throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
			}
		}
		public static bool GetButton(string buttonName) { return ButtonKeys(buttonName).Any(GetKey); }
		public static bool GetButtonDown(string buttonName) { return ButtonKeys(buttonName).Any(GetKeyDown); }
		public static bool GetButtonUp(string buttonName) { return ButtonKeys(buttonName).Any(GetKeyUp); }

		/// <summary>
		/// There is no smoothing here: GetAxis returns the raw value, so keyboard axes jump
		/// straight between -1, 0 and 1. Unity's GetAxis instead moves toward the target over
		/// several frames, as set by the axis gravity and sensitivity.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
		public static float GetAxisRaw(string axisName)
		{
			s_Axes.TryGetValue(axisName, out float set);
			float v;
			// Only these axis names are fixed here, and Horizontal and Vertical read only the
			// arrow and WASD keys. Unity's default Horizontal and Vertical axes also read joystick
			// input, and other axes come from the project's Input settings, not only from SetAxis.
			switch (axisName)
			{
				case "Horizontal": v = Keys(KeyCode.RightArrow, KeyCode.D) - Keys(KeyCode.LeftArrow, KeyCode.A); break;
				case "Vertical": v = Keys(KeyCode.UpArrow, KeyCode.W) - Keys(KeyCode.DownArrow, KeyCode.S); break;
				case "Mouse X": v = (s_FrameMouse.x - s_PrevFrameMouse.x) * 0.1f; break;
				case "Mouse Y": v = (s_FrameMouse.y - s_PrevFrameMouse.y) * 0.1f; break;
				case "Mouse ScrollWheel": v = s_FrameScroll.y * 0.1f; break;
				default:
					if (!s_Axes.ContainsKey(axisName)) throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
					v = 0f;
					break;
			}
			return v + set;
		}
		static float Keys(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
		Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
		KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		F13 = 294, F14 = 295, F15 = 296,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310,
		LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
	}
}
