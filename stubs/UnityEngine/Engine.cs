// Stand-in for the Unity player loop. The host (example/, tests/) drives it: Engine.Build makes
// scene objects as a scene file would, Engine.Frame runs one frame (Start, Update, invokes and
// coroutines, LateUpdate, OnGUI, end of frame, destruction, level loading), Engine.Reset clears all.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Simulates Unity's player loop over static lists of objects, behaviours, pending invokes,
	/// coroutines and a destroy queue that every call shares. Each frame advances Time and sends
	/// Start once to behaviours not yet started. It then sends Update, runs due invokes and ready
	/// coroutines, and sends LateUpdate and OnGUI. Last, it steps end-of-frame coroutines, destroys
	/// queued objects and loads any requested level. Messages are found by reflection on name and
	/// parameter count and cached per type, and an exception from a script is logged and kept
	/// rather than stopping the frame. Components awake and enable only once Build or Clone has
	/// made every object, so references between them are already set.
	/// </summary>
	public static class Engine
	{
		private static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
		private static readonly List<Object> s_destroyQueue = new List<Object>();
		private static readonly List<Routine> s_routines = new List<Routine>();
		private static readonly List<Routine> s_endOfFrame = new List<Routine>();
		private static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();
		private static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
		private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		private static readonly List<Action> s_resetHooks = new List<Action>();
		private static int s_building;
		private static int s_pendingLevel = -1;
		private static AsyncOperation s_pendingLoad;

		/// <summary>Exceptions thrown by scripts' messages, logged and kept as Unity would go on.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		private class Routine
		{
			public MonoBehaviour owner;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public float resumeTime;
			public int yieldFrame;
			public Coroutine handle;
		}

		private class PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		/// <summary>Stand-ins with static state register how to clear it.</summary>
		public static void AddResetHook(Action hook)
		{
			s_resetHooks.Add(hook);
		}

		/// <summary>Destroys every object and clears the clock, input, prefs cache and scenes.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.transform.parent == null)
					DestroyNow(go);
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_destroyQueue.Clear();
			s_routines.Clear();
			s_endOfFrame.Clear();
			s_invokes.Clear();
			s_scenes.Clear();
			s_building = 0;
			s_pendingLevel = -1;
			s_pendingLoad = null;
			Exceptions.Clear();
			Time.Reset();
			Application.loadedLevel = 0;
			// A fixed seed, where Unity seeds Random differently on each start.
			Random.InitState(0);
			foreach (Action hook in s_resetHooks.ToArray())
				hook();
		}

		/// <summary>Builds objects as a loaded scene holds them: the messages wait until all exist.</summary>
		public static void Build(Action build)
		{
			s_building++;
			try
			{
				build();
			}
			finally
			{
				s_building--;
			}
			if (s_building == 0)
				AwakeAll();
		}

		/// <summary>A GameObject outside the scene: it gets no messages, its clones are live.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.m_prefab = true;
			return go;
		}

		public static void RegisterScene(int level, Action build)
		{
			s_scenes[level] = build;
		}

		/// <summary>Loads a level now: scene objects not kept by DontDestroyOnLoad go, the level is built.</summary>
		public static void LoadLevel(int level)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.transform.parent == null && !go.m_persistent && !go.m_prefab)
					DestroyNow(go);
			}
			Application.loadedLevel = level;
			Action build;
			if (s_scenes.TryGetValue(level, out build))
				Build(build);
		}

		internal static void RequestLevel(int level, AsyncOperation operation)
		{
			s_pendingLevel = level;
			s_pendingLoad = operation;
		}

		/// <summary>Runs frames until the condition holds; false when maxFrames pass first.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
					return true;
				Frame(deltaTime);
			}
			return condition();
		}

		public static void Frames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++)
				Frame(deltaTime);
		}

		/// <summary>
		/// No FixedUpdate is ever sent here, unlike Unity's player loop.
		/// </summary>
		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			Behaviour[] behaviours = s_behaviours.ToArray();
			foreach (Behaviour b in behaviours)
			{
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb != null && !mb.m_started && b.isActiveAndEnabled)
				{
					mb.m_started = true;
					Call(b, "Start");
				}
			}
			CallAll(behaviours, "Update");
			foreach (PendingInvoke invoke in s_invokes.ToArray())
			{
				if (invoke.time > Time.time)
					continue;
				s_invokes.Remove(invoke);
				if (invoke.owner)
					Call(invoke.owner, invoke.method);
			}
			foreach (Routine r in s_routines.ToArray())
			{
				if (s_routines.Contains(r) && Ready(r))
					Step(r);
			}
			CallAll(behaviours, "LateUpdate");
			GUI.BeginFrame();
			// OnGUI is sent once per frame, where Unity sends it for each GUI event, at least a
			// layout and a repaint pass.
			CallAll(behaviours, "OnGUI");
			foreach (Routine r in s_endOfFrame.ToArray())
			{
				s_endOfFrame.Remove(r);
				if (s_routines.Contains(r))
					Step(r);
			}
			foreach (Object obj in s_destroyQueue.ToArray())
				DestroyNow(obj);
			s_destroyQueue.Clear();
			if (s_pendingLevel >= 0)
			{
				int level = s_pendingLevel;
				s_pendingLevel = -1;
				LoadLevel(level);
				if (s_pendingLoad != null)
					s_pendingLoad.isDone = true;
				s_pendingLoad = null;
			}
			Input.EndFrame();
		}

		private static void CallAll(Behaviour[] behaviours, string message)
		{
			foreach (Behaviour b in behaviours)
			{
				if (b.isActiveAndEnabled && (!(b is MonoBehaviour) || ((MonoBehaviour)b).m_started))
					Call(b, message);
			}
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && !go.isPrefab)
					yield return go;
			}
		}

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
		}

		// ---- messages

		private static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			string key = type.FullName + ":" + name + ":" + parameters;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == parameters)
					{
						found = m;
						break;
					}
				}
			}
			s_methods[key] = found;
			return found;
		}

		private static bool Invoke(Component target, MethodInfo method, object[] args)
		{
			try
			{
				object result = method.Invoke(target, args);
				if (result is IEnumerator && target is MonoBehaviour)
					StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Exceptions.Add(e.InnerException);
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static bool Call(Component target, string message)
		{
			MethodInfo method = FindMethod(target.GetType(), message, 0);
			return method != null && Invoke(target, method, null);
		}

		internal static void SendMessage(GameObject go, string methodName, object value, bool hasValue, bool broadcast)
		{
			List<Component> targets = new List<Component>();
			if (broadcast)
				targets.AddRange(go.GetComponentsInChildren<Component>());
			else if (go.activeInHierarchy)
				targets.AddRange(go.m_components);
			bool received = false;
			foreach (Component c in targets)
			{
				MethodInfo method = hasValue ? FindMethod(c.GetType(), methodName, 1) : null;
				if (method != null)
					received |= Invoke(c, method, new object[] { value });
				else
					received |= Call(c, methodName);
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- activation and destruction

		internal static void OnComponentAdded(Component c)
		{
			if (s_building == 0 && c.gameObject.activeInHierarchy && !c.gameObject.isPrefab)
				Activate(c);
		}

		private static void AwakeAll()
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components.ToArray())
				{
					if (go.activeInHierarchy)
						Activate(c);
				}
			}
		}

		private static void Activate(Component c)
		{
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				Behaviour b = c as Behaviour;
				if (b != null)
					s_behaviours.Add(b);
				Call(c, "Awake");
			}
			Enable(c as Behaviour);
		}

		private static void Enable(Behaviour b)
		{
			if (b != null && !b.m_enableSent && b.isActiveAndEnabled)
			{
				b.m_enableSent = true;
				Call(b, "OnEnable");
			}
		}

		private static void Disable(Behaviour b)
		{
			if (b != null && b.m_enableSent)
			{
				b.m_enableSent = false;
				Call(b, "OnDisable");
			}
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			if (!b.m_awoken || b.m_destroyed)
				return;
			if (b.enabled)
				Enable(b);
			else
				Disable(b);
		}

		internal static void OnActiveChanged(GameObject go, bool active)
		{
			if (s_building > 0 || go.isPrefab)
				return;
			foreach (Component c in go.GetComponentsInChildren<Component>(true))
			{
				if (c.gameObject.activeInHierarchy != active)
					continue;
				if (active)
					Activate(c);
				else
				{
					Disable(c as Behaviour);
					StopCoroutines(c as MonoBehaviour);
				}
			}
		}

		internal static void Destroy(Object obj)
		{
			if (obj && !s_destroyQueue.Contains(obj))
				s_destroyQueue.Add(obj);
		}

		private static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				DestroyComponent(c);
				c.gameObject.m_components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform)
				DestroyNow(child.gameObject);
			foreach (Component c in go.m_components.ToArray())
				DestroyComponent(c);
			if (go.transform.parent != null)
				go.transform.parent.m_children.Remove(go.transform);
			go.m_destroyed = true;
			s_objects.Remove(go);
		}

		private static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			Disable(b);
			if (c.m_awoken)
				Call(c, "OnDestroy");
			StopCoroutines(c as MonoBehaviour);
			s_invokes.RemoveAll(i => i.owner == (object)c);
			if (b != null)
				s_behaviours.Remove(b);
			c.m_destroyed = true;
		}

		// ---- Instantiate

		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			Component originalComponent = original as Component;
			GameObject source = originalComponent != null ? originalComponent.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			s_building++;
			GameObject copy;
			try
			{
				copy = CloneHierarchy(source, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
				}
			}
			finally
			{
				s_building--;
			}
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (s_building == 0 && copy.activeInHierarchy)
			{
				foreach (Component c in copy.GetComponentsInChildren<Component>())
				{
					if (c.gameObject.activeInHierarchy)
						Activate(c);
				}
			}
			return originalComponent != null ? map[originalComponent] : copy;
		}

		private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.m_activeSelf = source.m_activeSelf;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.m_components)
			{
				if (c is Transform)
					continue;
				Component cc = copy.AddComponent(c.GetType());
				if (c is Behaviour)
					((Behaviour)cc).SetEnabledSilently(((Behaviour)c).enabled);
				map[c] = cc;
			}
			foreach (Transform child in source.transform)
			{
				GameObject childCopy = CloneHierarchy(child.gameObject, map);
				childCopy.transform.parent = copy.transform;
				childCopy.transform.localPosition = child.localPosition;
				childCopy.transform.localRotation = child.localRotation;
				childCopy.transform.localScale = child.localScale;
			}
			return copy;
		}

		/// <summary>Copies what Unity serializes: public fields that are not [NonSerialized].</summary>
		private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				// Only public instance fields are copied; Unity also copies private fields marked
				// SerializeField, which a clone here leaves at the values a new component starts
				// with.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized)
						continue;
					object value;
					if (TryCopyValue(f.GetValue(from), f.FieldType, map, out value))
						f.SetValue(to, value);
				}
			}
		}

		private static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, out object copy)
		{
			copy = value;
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object mapped;
				if (value != null && map.TryGetValue((Object)value, out mapped))
					copy = mapped;
				return true;
			}
			if (type.IsValueType || type == typeof(string))
				return true;
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				if (value == null || !IsSerializable(element))
					return value == null && IsSerializable(element);
				Array source = (Array)value;
				Array array = Array.CreateInstance(element, source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object item;
					TryCopyValue(source.GetValue(i), element, map, out item);
					array.SetValue(item, i);
				}
				copy = array;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				if (!IsSerializable(element))
					return false;
				if (value == null)
					return true;
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object itemCopy;
					TryCopyValue(item, element, map, out itemCopy);
					list.Add(itemCopy);
				}
				copy = list;
				return true;
			}
			if (!IsSerializable(type))
				return false;
			if (value != null)
			{
				copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
			}
			return true;
		}

		/// <summary>Like a scene file, gives null serialized strings, arrays, lists and classes empty values.</summary>
		internal static void InitSerializedFields(object obj, int depth)
		{
			for (Type t = obj.GetType(); t != null && t != typeof(object) && depth < 7; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type type = f.FieldType;
					if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(obj) != null || type.IsValueType || typeof(Object).IsAssignableFrom(type))
						continue;
					if (type == typeof(string))
						f.SetValue(obj, string.Empty);
					else if (type.IsArray && IsSerializable(type.GetElementType()))
						f.SetValue(obj, Array.CreateInstance(type.GetElementType(), 0));
					else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]))
						f.SetValue(obj, Activator.CreateInstance(type));
					else if (IsSerializable(type))
					{
						object value = Activator.CreateInstance(type, true);
						InitSerializedFields(value, depth + 1);
						f.SetValue(obj, value);
					}
				}
			}
		}

		private static bool IsSerializable(Type type)
		{
			return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| (type.IsClass && type.IsSerializable && !type.IsGenericType && type.Assembly != typeof(object).Assembly);
		}

		// ---- invokes and coroutines

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			s_invokes.Add(new PendingInvoke { owner = owner, method = method, time = Time.time + delay });
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Routine r = new Routine { owner = owner, handle = new Coroutine() };
			r.stack.Push(routine);
			Step(r);
			if (!r.handle.isDone)
				s_routines.Add(r);
			return r.handle;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			if (owner == null)
				return;
			foreach (Routine r in s_routines.ToArray())
			{
				if (r.owner == (object)owner)
				{
					s_routines.Remove(r);
					r.handle.isDone = true;
				}
			}
		}

		private static bool Ready(Routine r)
		{
			if (!r.owner || !r.owner.gameObject.activeInHierarchy)
			{
				s_routines.Remove(r);
				r.handle.isDone = true;
				return false;
			}
			if (r.yieldFrame == Time.frameCount || r.wait is WaitForEndOfFrame)
				return false;
			if (r.wait is WaitForSeconds)
				return Time.time >= r.resumeTime;
			if (r.wait is CustomYieldInstruction)
				return !((CustomYieldInstruction)r.wait).keepWaiting;
			if (r.wait is Coroutine)
				return ((Coroutine)r.wait).isDone;
			if (r.wait is AsyncOperation)
				return ((AsyncOperation)r.wait).isDone;
			return true;
		}

		private static void Step(Routine r)
		{
			while (r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Exceptions.Add(e);
					Debug.LogException(e);
					more = false;
					r.stack.Clear();
				}
				if (!more)
				{
					if (r.stack.Count > 0)
						r.stack.Pop();
					continue;
				}
				object wait = top.Current;
				if (wait is IEnumerator)
				{
					r.stack.Push((IEnumerator)wait);
					continue;
				}
				r.wait = wait;
				r.yieldFrame = Time.frameCount;
				if (wait is WaitForSeconds)
					r.resumeTime = Time.time + ((WaitForSeconds)wait).m_seconds;
				if (wait is WaitForEndOfFrame)
					s_endOfFrame.Add(r);
				return;
			}
			r.handle.isDone = true;
			s_routines.Remove(r);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; }

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}

		internal static void Advance(float dt)
		{
			// realtimeSinceStartup grows by the given dt rather than by wall-clock time, and
			// deltaTime is not capped by a maximum as Unity caps it.
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}

		static Time()
		{
			timeScale = 1f;
		}
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }

		/// <summary>The level is loaded at the end of the frame, as in Unity.</summary>
		public static void LoadLevel(int index)
		{
			Engine.RequestLevel(index, null);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation operation = new AsyncOperation();
			Engine.RequestLevel(index, operation);
			return operation;
		}
	}

	public class YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float m_waitUntil;

		public WaitForSecondsRealtime(float time)
		{
			m_waitUntil = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < m_waitUntil; }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal bool isDone;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
