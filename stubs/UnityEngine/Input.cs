// Stand-in for the engine's Input, AndroidInput, Touch, TouchPhase and KeyCode: reads what the host sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> buttons = new HashSet<string>(), buttonsNow = new HashSet<string>(), buttonsBefore = new HashSet<string>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		static readonly bool[] mouse = new bool[3], mouseNow = new bool[3], mouseBefore = new bool[3];
		static Touch[] touchList = new Touch[0];
		static Vector3 mousePos, accel;

		// ---- host side ----
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SetMousePosition(Vector3 position) { mousePos = position; }
		public static void SetMouseButton(int button, bool down) { mouse[button] = down; }
		public static void SetTouches(params Touch[] touches) { touchList = touches; }
		public static void SetAcceleration(Vector3 acceleration) { accel = acceleration; }

		// Each frame sees the state the host had set when it began; "Down"/"Up" compare it with the frame before.
		internal static void BeginFrame()
		{
			Roll(buttons, buttonsNow, buttonsBefore);
			Roll(keys, keysNow, keysBefore);
			Array.Copy(mouseNow, mouseBefore, 3);
			Array.Copy(mouse, mouseNow, 3);
		}
		static void Roll<T>(HashSet<T> set, HashSet<T> now, HashSet<T> before)
		{
			before.Clear(); before.UnionWith(now);
			now.Clear(); now.UnionWith(set);
		}
		internal static void ResetState()
		{
			axes.Clear();
			foreach (var s in new[] { buttons, buttonsNow, buttonsBefore }) s.Clear();
			foreach (var s in new[] { keys, keysNow, keysBefore }) s.Clear();
			foreach (var a in new[] { mouse, mouseNow, mouseBefore }) Array.Clear(a, 0, 3);
			touchList = new Touch[0];
			mousePos = accel = Vector3.zero;
		}

		// ---- game side ----
		// Axes come from the game's input settings; one the host never moved rests at 0.
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		/// <summary>
		/// A button name that has no entry in the input settings simply reads as not held here, and
		/// GetAxis gives 0 for such an axis, whereas Unity throws an ArgumentException for an axis
		/// or button that is not set up.
		/// </summary>
		public static bool GetButton(string buttonName) { return buttonsNow.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return buttonsNow.Contains(buttonName) && !buttonsBefore.Contains(buttonName); }
		public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetMouseButtonDown(int button) { return mouseNow[button] && !mouseBefore[button]; }
		public static bool GetMouseButtonUp(int button) { return !mouseNow[button] && mouseBefore[button]; }
		public static Vector3 mousePosition { get { return mousePos; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Vector3 acceleration { get { return accel; } }

		static KeyCode KeyFromName(string name)
		{
			string n = name.ToLowerInvariant();
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			// Only single letters, digits and the names below are known here, so other key names
			// that Unity accepts, such as "left shift" or "f1", throw in this stub.
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "space": return KeyCode.Space;
				case "return": return KeyCode.Return;
				case "escape": return KeyCode.Escape;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	/// <summary>The second touch surface of some Android phones (a touch pad beside the screen).</summary>
	public static class AndroidInput
	{
		static Touch[] secondary = new Touch[0];
		public static bool secondaryTouchEnabled { get; set; }
		public static int secondaryTouchWidth { get; set; } = 966;
		public static int secondaryTouchHeight { get; set; } = 360;
		public static int touchCountSecondary { get { return secondary.Length; } }
		public static Touch GetSecondaryTouch(int index) { return secondary[index]; }
		public static void SetSecondaryTouches(params Touch[] touches) { secondary = touches; }
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }

	public enum KeyCode
	{
		Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha7 = 55, Alpha8, Alpha9, A = 97, C = 99, X = 120,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}
}
