using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene hub for game events. Handlers are static, so a listener registers once and hears every
/// event; SendEvent delivers at once and SendEventDeferred on the manager's next Update.
/// </summary>
public class EventsManager : MonoBehaviour
{
	public delegate void GameEventHandler(EventsManager sender, GameEventArgs e);

	public static EventsManager Instance;

	private static List<GameEventHandler> handlers = new List<GameEventHandler>();
	private static List<GameEventArgs> deferredEvents = new List<GameEventArgs>();

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		GameEventArgs[] events = deferredEvents.ToArray();
		deferredEvents.Clear();
		foreach (GameEventArgs e in events)
		{
			SendEvent(e);
		}
	}

	public static void Register(GameEventHandler handler)
	{
		if (!handlers.Contains(handler))
			handlers.Add(handler);
	}

	public static void UnRegister(GameEventHandler handler)
	{
		handlers.Remove(handler);
	}

	/// <summary>
	/// Handlers removed by an earlier handler of the same event are skipped.
	/// </summary>
	public static void SendEvent(GameEventArgs e)
	{
		foreach (GameEventHandler handler in handlers.ToArray())
		{
			if (handlers.Contains(handler))
				handler(Instance, e);
		}
	}

	public static void SendEventDeferred(GameEventArgs e)
	{
		deferredEvents.Add(e);
	}
}
