// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUISkin, Font, Event): it draws
// nothing but records what was drawn each frame, and plays back clicks and typing the host queued.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		// Host: one thing drawn in the last frame's OnGUI pass.
		public class DrawnItem
		{
			public string kind;   // "Label", "Box", "Texture" or "Button"
			public string text;   // "" for a texture
			public Rect rect;     // as passed, before GUI.matrix

			public override string ToString()
			{
				return kind + " \"" + text + "\" " + rect;
			}
		}

		// Host: what the last frame drew, cleared when the next OnGUI pass begins.
		public static readonly List<DrawnItem> Drawn = new List<DrawnItem>();

		private static readonly List<string> s_clicks = new List<string>();
		private static readonly Queue<string> s_texts = new Queue<string>();
		private static readonly Queue<string> s_passwords = new Queue<string>();
		private static GUISkin s_skin;

		static GUI()
		{
			Engine.AddResetHook(Reset);
			Reset();
		}

		private static void Reset()
		{
			Drawn.Clear();
			s_clicks.Clear();
			s_texts.Clear();
			s_passwords.Clear();
			s_skin = null;
			color = Color.white;
			depth = 0;
			matrix = Matrix4x4.identity;
		}

		public static GUISkin skin
		{
			get { return s_skin ?? (s_skin = new GUISkin()); }
			set { s_skin = value; }
		}

		public static Color color { get; set; }
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; }

		// Host: the next Button drawn with this text returns true, once.
		public static void QueueClick(string buttonText)
		{
			s_clicks.Add(buttonText);
		}

		// Host: the next TextField returns this text, once.
		public static void QueueText(string text)
		{
			s_texts.Enqueue(text);
		}

		// Host: the next PasswordField returns this text, once.
		public static void QueuePassword(string password)
		{
			s_passwords.Enqueue(password);
		}

		internal static void BeginFrame()
		{
			Drawn.Clear();
		}

		private static void Record(string kind, string text, Rect position)
		{
			Drawn.Add(new DrawnItem { kind = kind, text = text ?? "", rect = position });
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record("Label", text, position);
		}

		public static void Box(Rect position, string text)
		{
			Record("Box", text, position);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			Record("Texture", "", position);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Record("Button", text, position);
			return s_clicks.Remove(text ?? "");
		}

		public static string TextField(Rect position, string text)
		{
			return s_texts.Count > 0 ? s_texts.Dequeue() : text;
		}

		public static string PasswordField(Rect position, string password, char maskChar)
		{
			return s_passwords.Count > 0 ? s_passwords.Dequeue() : password;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle()
		{
		}
	}

	public class Font : Object
	{
	}

	public class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle button = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle box = new GUIStyle();

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle found = null;
			if (string.Equals(styleName, "label", StringComparison.OrdinalIgnoreCase))
				found = label;
			else if (string.Equals(styleName, "button", StringComparison.OrdinalIgnoreCase))
				found = button;
			else if (string.Equals(styleName, "box", StringComparison.OrdinalIgnoreCase))
				found = box;
			return found ?? new GUIStyle();
		}
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		LowerLeft, LowerCenter, LowerRight
	}

	public enum ScaleMode
	{
		StretchToFill, ScaleAndCrop, ScaleToFit
	}

	public enum EventType
	{
		Repaint
	}

	// The one OnGUI pass of a frame stands for the frame's repaint.
	public class Event
	{
		public static readonly Event current = new Event();
		public EventType type = EventType.Repaint;
	}
}
