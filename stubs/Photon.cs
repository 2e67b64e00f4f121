// Stand-in for Photon PUN classic (1.x): a local room in this process (players, properties, master, views).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable()
		{
		}

		/// <summary>A missing key reads as null.</summary>
		public new object this[object key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}
}

public class PhotonPlayer
{
	private readonly Hashtable m_properties = new Hashtable();

	public PhotonPlayer(int id, string name)
	{
		ID = id;
		this.name = name;
	}

	public int ID { get; private set; }
	public string name { get; set; }

	public Hashtable customProperties
	{
		get { return m_properties; }
	}

	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		Merge(m_properties, propertiesToSet);
	}

	/// <summary>Each key is set; a null value removes the key.</summary>
	internal static void Merge(Hashtable target, Hashtable propertiesToSet)
	{
		if (propertiesToSet == null)
			return;
		foreach (KeyValuePair<object, object> pair in propertiesToSet)
		{
			if (pair.Value == null)
				target.Remove(pair.Key);
			else
				target[pair.Key] = pair.Value;
		}
	}
}

public class Room
{
	private readonly Hashtable m_properties = new Hashtable();

	internal Room(string name)
	{
		this.name = name;
	}

	public string name { get; private set; }

	public Hashtable customProperties
	{
		get { return m_properties; }
	}

	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		PhotonPlayer.Merge(m_properties, propertiesToSet);
	}
}

public static class PhotonNetwork
{
	private static readonly List<PhotonPlayer> s_players = new List<PhotonPlayer>();
	private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
	private static string s_playerName = "Player";
	private static int s_nextPlayerId;

	static PhotonNetwork()
	{
		Engine.AddResetHook(() =>
		{
			LeaveRoom();
			offlineMode = false;
			s_prefabs.Clear();
			s_playerName = "Player";
		});
	}

	public static bool offlineMode { get; set; }
	public static Room room { get; private set; }
	public static PhotonPlayer player { get; private set; }
	public static PhotonPlayer masterClient { get; private set; }

	public static bool connected
	{
		get { return offlineMode || room != null; }
	}

	public static string playerName
	{
		get { return s_playerName; }
		set { s_playerName = value; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return s_players.ToArray(); }
	}

	public static bool isMasterClient
	{
		get { return player != null && player == masterClient; }
	}

	/// <summary>Seconds from the engine's clock.</summary>
	public static double time
	{
		get { return (double)Time.realtimeSinceStartup; }
	}

	/// <summary>A new room; the local player (ID 1) joins it as master client.</summary>
	public static bool CreateRoom(string roomName)
	{
		LeaveRoom();
		room = new Room(roomName);
		player = new PhotonPlayer(1, s_playerName);
		s_players.Add(player);
		s_nextPlayerId = 2;
		masterClient = player;
		return true;
	}

	public static bool LeaveRoom()
	{
		room = null;
		player = null;
		masterClient = null;
		s_players.Clear();
		return true;
	}

	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		masterClient = masterClientPlayer;
		return true;
	}

	/// <summary>A clone of the registered prefab, owned by the local player when in a room.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		GameObject prefab;
		if (!s_prefabs.TryGetValue(prefabName, out prefab))
		{
			Debug.LogError("PhotonNetwork.Instantiate: no prefab named " + prefabName);
			return null;
		}
		PhotonView view = prefab.GetComponent<PhotonView>();
		if (view == null || player == null)
			return (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		// The owner is set on the prefab while cloning so that the clone's Awake already sees it.
		int prefabOwner = view.ownerId;
		view.ownerId = player.ID;
		try
		{
			return (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			view.ownerId = prefabOwner;
		}
	}

	public static void Destroy(GameObject targetGo)
	{
		UnityEngine.Object.Destroy(targetGo);
	}

	// Host: makes the prefab available to Instantiate under its name.
	public static void RegisterPrefab(GameObject prefab)
	{
		s_prefabs[prefab.name] = prefab;
	}

	// Host: another client's player joins the room with the next ID (2, 3, ...).
	public static PhotonPlayer AddPlayer(string name)
	{
		if (room == null)
			throw new InvalidOperationException("AddPlayer: not in a room");
		PhotonPlayer other = new PhotonPlayer(s_nextPlayerId++, name);
		s_players.Add(other);
		return other;
	}
}

public class PhotonView : MonoBehaviour
{
	/// <summary>The owning player's ID; 0 for the scene's (local) objects.</summary>
	public int ownerId;
	/// <summary>The component whose OnPhotonSerializeView is called.</summary>
	public Component observed;

	public bool isMine
	{
		get { return ownerId <= 0 || PhotonNetwork.player == null || ownerId == PhotonNetwork.player.ID; }
	}

	// Host: calls the observed component's (usually private) OnPhotonSerializeView with the stream.
	public void Serialize(PhotonStream stream)
	{
		if (observed == null)
			return;
		for (Type t = observed.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo method = t.GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
				null, new Type[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
			if (method == null)
				continue;
			try
			{
				method.Invoke(observed, new object[] { stream, new PhotonMessageInfo() });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return;
		}
	}
}

public class PhotonStream
{
	private readonly List<object> m_data;
	private int m_read;

	public PhotonStream(bool write)
	{
		isWriting = write;
		m_data = new List<object>();
	}

	public bool isWriting { get; private set; }

	public void SendNext(object obj)
	{
		m_data.Add(obj);
	}

	public object ReceiveNext()
	{
		return m_data[m_read++];
	}

	// Host: a reading stream over what this one has been sent.
	public PhotonStream ToReader()
	{
		PhotonStream reader = new PhotonStream(false);
		reader.m_data.AddRange(m_data);
		return reader;
	}
}

public struct PhotonMessageInfo
{
}
