// Stand-in for NGUI: the labels, sliders, toggles, buttons and scale tween the game's menus use.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UITexture : MonoBehaviour
{
}

public class UISlider : MonoBehaviour
{
	private float m_value;
	public List<Action> onChange = new List<Action>();

	/// <summary>0..1; a change fires onChange only while the widget is active.</summary>
	public float value
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_value)
				return;
			m_value = v;
			if (gameObject.activeInHierarchy)
				foreach (Action callback in onChange.ToArray())
					callback();
		}
	}
}

public class UIToggle : MonoBehaviour
{
	private static readonly List<UIToggle> s_all = new List<UIToggle>();
	private bool m_value;
	public int group;
	public List<Action> onChange = new List<Action>();

	static UIToggle()
	{
		Engine.AddResetHook(() => s_all.Clear());
	}

	/// <summary>Turning on a grouped toggle first turns off the others of its group.</summary>
	public bool value
	{
		get { return m_value; }
		set
		{
			if (value == m_value)
				return;
			if (value && group != 0)
			{
				foreach (UIToggle other in s_all.ToArray())
				{
					if (other && other != this && other.group == group)
						other.value = false;
				}
			}
			m_value = value;
			if (gameObject.activeInHierarchy)
				foreach (Action callback in onChange.ToArray())
					callback();
		}
	}

	private void Awake()
	{
		if (!s_all.Contains(this))
			s_all.Add(this);
	}

	private void OnDestroy()
	{
		s_all.Remove(this);
	}
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<Action> onClick = new List<Action>();

	// Host: a click on an active, enabled button runs onClick with current set to it.
	public void Click()
	{
		if (!gameObject.activeInHierarchy || !enabled)
			return;
		current = this;
		try
		{
			foreach (Action callback in onClick.ToArray())
				callback();
		}
		finally
		{
			current = null;
		}
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}
}

public class TweenScale : MonoBehaviour
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public float duration = 1f;
	private float m_elapsed;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = go.GetComponent<TweenScale>();
		if (tween == null)
			tween = go.AddComponent<TweenScale>();
		tween.from = go.transform.localScale;
		tween.to = scale;
		tween.duration = duration;
		tween.m_elapsed = 0f;
		tween.enabled = true;
		return tween;
	}

	// Reads from/to each frame (callers set from after Begin); NGUI tweens ignore the time scale.
	private void Update()
	{
		m_elapsed += Time.unscaledDeltaTime;
		float t = duration > 0f ? Mathf.Clamp01(m_elapsed / duration) : 1f;
		transform.localScale = t >= 1f ? to : Vector3.Lerp(from, to, t);
		if (t >= 1f)
			enabled = false;
	}
}
