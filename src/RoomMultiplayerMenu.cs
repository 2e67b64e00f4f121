/*
 * Runs the local player's side of an online room. Awake reads the room's "GameMode", and each
 * frame Update refreshes the player list and, once in battle, toggles pause with Escape.
 * SpawnPlayerDM or SpawnPlayerTDM picks a team name and spawn list, then SpawnMyPlayer creates the
 * networked body, records it as GlobalManager's MyPlayerInstance and sends PLAYER_SPAWNED. OnEvent
 * listens for PLAYER_DEAD to count kills and deaths and, when the local body dies, starts a
 * delayed respawn that destroys it and spawns again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The online room. The local player is a spectator ("TeamName" "Spectators") until it joins a
/// deathmatch or a team; its body is made with PhotonNetwork.Instantiate, and its kills and deaths
/// are kept in its "Kills" and "Deaths" properties.
/// </summary>
public class RoomMultiplayerMenu : MonoBehaviour
{
	public TeamInfo team_1 = new TeamInfo();
	public TeamInfo team_2 = new TeamInfo();
	public List<Transform> allSpawnPoints = new List<Transform>();
	public GameObject roomCamera;
	public string playerPrefabName = "Player";
	public float respawnDelay = 3f;

	[NonSerialized]
	public string gameMode = string.Empty;
	[NonSerialized]
	public List<PhotonPlayer> allPlayers = new List<PhotonPlayer>();
	[NonSerialized]
	public bool isPaused = true;
	[NonSerialized]
	public bool joinedBattle;
	[NonSerialized]
	public bool roundEnded;
	[NonSerialized]
	public bool m_LeaveRoom;

	private string myTeam = string.Empty;
	private List<Transform> mySpawnPoints;

	void Awake()
	{
		gameMode = (string)PhotonNetwork.room.customProperties["GameMode"];
		SetMyProperty("TeamName", "Spectators");
		allPlayers = new List<PhotonPlayer>(PhotonNetwork.playerList);
	}

	void Start()
	{
		EventsManager.Register(OnEvent);
	}

	void OnDestroy()
	{
		EventsManager.UnRegister(OnEvent);
	}

	void Update()
	{
		if (PhotonNetwork.room != null)
			allPlayers = new List<PhotonPlayer>(PhotonNetwork.playerList);
		// Pause toggles only after joining and before the round ends; isPaused starts true and
		// SpawnMyPlayer clears it, so a spectator stays paused.
		if (joinedBattle && !roundEnded && Input.GetKeyDown(KeyCode.Escape))
			isPaused = !isPaused;
	}

	/// <summary>
	/// The score a player needs to win a round of the mode.
	/// </summary>
	public int GetWinNeededKills(string mode)
	{
		switch (mode)
		{
			case "DM":
				return 20;
			case "TDM":
				return 50;
			default:
				// Any other mode, including an empty one, needs 100.
				return 100;
		}
	}

	public void SpawnPlayerDM()
	{
		myTeam = "Player";
		mySpawnPoints = allSpawnPoints;
		SpawnMyPlayer();
	}

	public void SpawnPlayerTDM(bool teamA)
	{
		TeamInfo team = teamA ? team_1 : team_2;
		myTeam = team.teamName;
		mySpawnPoints = team.spawnPoints;
		SpawnMyPlayer();
	}

	private void SpawnMyPlayer()
	{
		SetMyProperty("TeamName", myTeam);
		// Uses the spawn list set by SpawnPlayerDM or SpawnPlayerTDM, so one of them must run
		// before this; until then mySpawnPoints is null.
		Transform spawnPoint = GameUtils.GetFreeSpawnPoint(mySpawnPoints);
		GameObject body = PhotonNetwork.Instantiate(playerPrefabName, spawnPoint.position, spawnPoint.rotation, 0);
		body.name = PhotonNetwork.player.name;
		// The body registers under the joined team at its Start; its own camera replaces the room's.
		body.GetComponent<FactionComp>().faction = myTeam;
		roomCamera.SetActive(false);
		joinedBattle = true;
		isPaused = false;
		GlobalManager.Instance.MyPlayerInstance = body;

		GameEventArgs e = new GameEventArgs(eEventType.PLAYER_SPAWNED);
		e.obj1 = body;
		EventsManager.SendEvent(e);
	}

	public void LeaveRoom()
	{
		m_LeaveRoom = true;
		PhotonNetwork.LeaveRoom();
		Application.LoadLevel(0);
	}

	private void OnEvent(EventsManager sender, GameEventArgs _event)
	{
		if (_event.nType != eEventType.PLAYER_DEAD || PhotonNetwork.player == null)
			return;
		GameObject myBody = GlobalManager.Instance.MyPlayerInstance;
		// A kill counts only when the shooter ID is this player's and the victim is not its own
		// body, so killing oneself adds a death but no kill.
		if (_event.nParam1 == PhotonNetwork.player.ID && _event.obj1 != myBody)
			AddToMyProperty("Kills");
		if (myBody != null && _event.obj1 == myBody)
		{
			AddToMyProperty("Deaths");
			StartCoroutine(Respawn(myBody));
		}
	}

	private IEnumerator Respawn(GameObject deadBody)
	{
		yield return new WaitForSeconds(respawnDelay);
		// Leaving the room or ending the round during the delay cancels the respawn, and the dead
		// body stays in place.
		if (m_LeaveRoom || roundEnded)
			yield break;
		PhotonNetwork.Destroy(deadBody);
		SpawnMyPlayer();
	}

	private void AddToMyProperty(string key)
	{
		object value = PhotonNetwork.player.customProperties[key];
		// A missing property counts as 0, so the first kill stores 1.
		SetMyProperty(key, (value == null ? 0 : (int)value) + 1);
	}

	private void SetMyProperty(string key, object value)
	{
		ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
		props.Add(key, value);
		PhotonNetwork.player.SetCustomProperties(props);
	}
}
