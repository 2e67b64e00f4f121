// Stand-in for UnityEngine's object model: Object (with Unity's fake null), GameObject, Component,
// Behaviour and MonoBehaviour. The messages themselves are sent by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextId;
		private readonly int m_id = ++s_nextId;
		private string m_name = string.Empty;
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public int GetInstanceID()
		{
			return m_id;
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			if (IsNull(x) || IsNull(y))
				return IsNull(x) && IsNull(y);
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return m_id;
		}

		/// <summary>
		/// Unity's ToString adds the type after the name, as in "Cube (UnityEngine.GameObject)";
		/// this stub returns only the name.
		/// </summary>
		public override string ToString()
		{
			return name;
		}

		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj);
		}

		/// <summary>
		/// Unity honours only root objects and warns when given a child; this stub quietly marks
		/// the root of whatever hierarchy the target is in as persistent.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			go.transform.root.gameObject.m_persistent = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// Any Object that is neither a Component nor a GameObject, such as a ScriptableObject,
		/// fails the cast here, whereas Unity can clone any Object.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			Transform t = original is Component ? ((Component)original).transform : ((GameObject)original).transform;
			return Instantiate(original, t.position, t.rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone(original, position, rotation);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_prefab;
		internal bool m_persistent;
		private readonly Transform m_transform;

		/// <summary>
		/// In Unity, tag is a property, and setting a tag that is not defined throws; here it is a
		/// plain field that takes any string.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.gameObject = this;
			m_components.Add(m_transform);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = m_transform.parent;
				return m_activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		internal bool isPrefab
		{
			get { return m_transform.root.gameObject.m_prefab; }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			if (wasActive != activeInHierarchy)
				Engine.OnActiveChanged(this, !wasActive);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Engine.InitSerializedFields(c, 0);
			c.gameObject = this;
			m_components.Add(c);
			Engine.OnComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectComponents(this, found, includeInactive);
			return found.ToArray();
		}

		private static void CollectComponents<T>(GameObject go, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.m_components)
			{
				if (c is T)
					found.Add((T)(object)c);
			}
			foreach (Transform child in go.transform)
				CollectComponents(child.gameObject, found, includeInactive);
		}

		public void SendMessage(string methodName)
		{
			Engine.SendMessage(this, methodName, null, false, false);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.SendMessage(this, methodName, value, true, false);
		}

		public void BroadcastMessage(string methodName)
		{
			Engine.SendMessage(this, methodName, null, false, true);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			Engine.SendMessage(this, methodName, parameter, true, true);
		}

		/// <summary>
		/// Unity's Find also accepts a path such as "Parent/Child"; this stub matches only the
		/// whole name of each active scene object.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		internal bool m_awoken;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = gameObject.GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObject.GetComponentsInChildren<T>();
		}

		public void SendMessage(string methodName, object value)
		{
			gameObject.SendMessage(methodName, value);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			gameObject.BroadcastMessage(methodName, parameter);
		}
	}

	public class Behaviour : Component
	{
		private bool m_enabled = true;
		internal bool m_enableSent;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				Engine.OnEnabledChanged(this);
			}
		}

		internal void SetEnabledSilently(bool value)
		{
			m_enabled = value;
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;

		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this);
		}
	}

	public class ScriptableObject : Object
	{
	}
}
