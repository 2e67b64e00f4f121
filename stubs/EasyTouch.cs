// Stand-in for EasyTouch: on-screen buttons raising static down/up events, and the touch count.
using System.Collections.Generic;
using UnityEngine;

public class EasyButton : MonoBehaviour
{
	public delegate void ButtonDownHandler(string buttonName);
	public delegate void ButtonUpHandler(string buttonName);

	public static event ButtonDownHandler On_ButtonDown;
	public static event ButtonUpHandler On_ButtonUp;

	internal static readonly HashSet<string> s_held = new HashSet<string>();

	static EasyButton()
	{
		Engine.AddResetHook(() =>
		{
			s_held.Clear();
			On_ButtonDown = null;
			On_ButtonUp = null;
		});
	}

	// Host: the finger goes down on the named button.
	public static void Press(string buttonName)
	{
		s_held.Add(buttonName);
		ButtonDownHandler handler = On_ButtonDown;
		if (handler != null)
			handler(buttonName);
	}

	// Host: the finger leaves the named button.
	public static void Release(string buttonName)
	{
		s_held.Remove(buttonName);
		ButtonUpHandler handler = On_ButtonUp;
		if (handler != null)
			handler(buttonName);
	}
}

public class EasyTouch : MonoBehaviour
{
	/// <summary>The number of fingers down: one per held button.</summary>
	public static int GetTouchCount()
	{
		return EasyButton.s_held.Count;
	}
}
