// Stand-in for UnityEngine.Input, KeyCode and Screen: the host sets what is held, the axes and the
// mouse position; a key or mouse button is "down" on the first frame it is held.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		private static readonly HashSet<string> s_buttons = new HashSet<string>();
		private static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_keysBefore = new HashSet<KeyCode>();
		private static readonly HashSet<int> s_mouse = new HashSet<int>();
		private static readonly HashSet<int> s_mouseBefore = new HashSet<int>();

		static Input()
		{
			Engine.AddResetHook(Reset);
		}

		private static void Reset()
		{
			s_axes.Clear();
			s_buttons.Clear();
			s_keys.Clear();
			s_keysBefore.Clear();
			s_mouse.Clear();
			s_mouseBefore.Clear();
			mousePosition = Vector3.zero;
		}

		// Setter Host: Unity's mousePosition is read-only.
		public static Vector3 mousePosition { get; set; }

		public static float GetAxis(string axisName)
		{
			float value;
			return s_axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetButton(string buttonName) { return s_buttons.Contains(buttonName); }
		public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key) && !s_keysBefore.Contains(key); }
		public static bool GetMouseButton(int button) { return s_mouse.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return s_mouse.Contains(button) && !s_mouseBefore.Contains(button); }

		// Host: set an axis value.
		public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

		// Host: hold or release a virtual button, a key or a mouse button.
		public static void SetButton(string buttonName, bool held) { Set(s_buttons, buttonName, held); }
		public static void SetKey(KeyCode key, bool held) { Set(s_keys, key, held); }
		public static void SetMouseButton(int button, bool held) { Set(s_mouse, button, held); }

		private static void Set<T>(HashSet<T> set, T item, bool held)
		{
			if (held)
				set.Add(item);
			else
				set.Remove(item);
		}

		// What was held at the end of this frame decides the next frame's "down" edges.
		internal static void EndFrame()
		{
			s_keysBefore.Clear();
			s_keysBefore.UnionWith(s_keys);
			s_mouseBefore.Clear();
			s_mouseBefore.UnionWith(s_mouse);
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl
	}

	public static class Screen
	{
		static Screen()
		{
			Engine.AddResetHook(() => { width = 800; height = 480; });
			width = 800;
			height = 480;
		}

		// Setters Host: the screen size the game sees.
		public static int width { get; set; }
		public static int height { get; set; }
	}
}
