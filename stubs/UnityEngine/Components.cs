// Stand-in for UnityEngine's built-in components and assets the game touches: Camera, audio,
// QualitySettings, legacy Animation, Renderer, Collider, Material and textures.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private const float FieldOfView = 60f;

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Object found in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)found;
					if (c.enabled && c.gameObject.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		// A plain perspective projection: pixels from the bottom left, z = distance along the view.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.InverseTransformDirection(position - transform.position);
			float cx = Screen.width / 2f, cy = Screen.height / 2f;
			if (p.z <= 0f)
				return new Vector3(cx, cy, p.z);
			float f = cy / (float)Math.Tan(FieldOfView / 2f * Mathf.Deg2Rad);
			return new Vector3(cx + p.x / p.z * f, cy + p.y / p.z * f, p.z);
		}
	}

	public class AudioListener : Behaviour
	{
		static AudioListener()
		{
			Engine.AddResetHook(() => volume = 1f);
			volume = 1f;
		}

		public static float volume { get; set; }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		// Host: every clip this source was told to play, in order.
		public readonly List<AudioClip> played = new List<AudioClip>();

		public void Play()
		{
			if (clip != null && isActiveAndEnabled)
				played.Add(clip);
		}
	}

	public static class QualitySettings
	{
		private const int DefaultLevel = 3;
		private static readonly string[] s_names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		private static int s_level = DefaultLevel;

		static QualitySettings()
		{
			Engine.AddResetHook(() => s_level = DefaultLevel);
		}

		public static string[] names
		{
			get { return (string[])s_names.Clone(); }
		}

		public static int GetQualityLevel()
		{
			return s_level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_level = Mathf.Clamp(index, 0, s_names.Length - 1);
		}
	}

	[Serializable]
	public class AnimationState
	{
		public bool enabled;
		public float length;
		public string name;
	}

	public class Animation : Behaviour, IEnumerable
	{
		// Host: the clips' states (a public list, so clones of a prefab keep them).
		public List<AnimationState> states = new List<AnimationState>();

		// Host: adds a clip of this name and length, not playing.
		public void AddClip(string name, float length)
		{
			states.Add(new AnimationState { name = name, length = length });
		}

		// The named state plays alone; an unknown name changes nothing.
		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public bool Play(string animation)
		{
			if (!states.Exists(s => s.name == animation))
				return false;
			foreach (AnimationState s in states)
				s.enabled = s.name == animation;
			return true;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(states).GetEnumerator();
		}
	}

	public class Material : Object
	{
	}

	public class Renderer : Component
	{
		public Material material;
		public bool enabled = true;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}
}
