/*
 * Runs a single-player match. Start builds a roster of Player records, with slot 0 as the local
 * player and the rest as AI, then spawns a shooter object for each AI at a point chosen away from
 * existing shooters. RespawnPlayer maps a name back to its slot and respawns it. The mission type
 * and the static gameMode and gameWeaponMode settings decide team split, spawn point sets, AI
 * weapons, difficulty and stat scaling. Awake must run before Start, because Start reads the
 * missions manager and team names set there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before Awake and after this object is
	/// destroyed.
	/// </summary>
	public static GameManager Instance;
	public GameObject myPlayerPrefab;
	public GameObject aiPlayerPrefab;
	[NonSerialized]
	public int Team1Score;
	[NonSerialized]
	public int Team2Score;
	public RoomSingleplayerMenu room;
	[NonSerialized]
	public List<GameManager.Player> players;
	[NonSerialized]
	public GameManager.Player myPlayer;

	private MissionsManager missionsManager;
	/// <summary>
	/// Reused buffers for GetFreeSpawnPoint, cleared at the start of each call.
	/// </summary>
	private List<Transform> freeSpawnpointsFar = new List<Transform>();
	private List<Transform> freeSpawnpoints = new List<Transform>();
	public class Player
	{
		public string name = string.Empty;
		public string teamName = string.Empty;
		public int kills;
		public int deaths;
		public GameObject shooter;
	}

	public static string missionName = "Mission";
	public static string missionDescription = "Kill 25 enemies";
	public static string mapName = string.Empty;
	public static string gameMode = "DM";
	public static int missionId = -1;
	public static string playerName = "Player";
	public static int roundDuration = 600;
	public static int maxPlayers = 2;
	public static string gameWeaponMode = "All weapons";
	public static string[] weapons = { "Pistol", "Shotgun", "Minigun", "Smg", "Sniper", "RPG" };


	/// <summary>
	/// Each name handed out by GetRandomName is removed, so AI names are unique within a match, and
	/// at most 16 AI players can be named.
	/// </summary>
	private List<string> names = new List<string>() {
									"ANDY",
									"ARLIE",
									"BERNIE",
									"BRAIDY",
									"CASIMIR",
									"CASS",
									"DARWIN",
									"DAVID",
									"ELIOTT",
									"ERNIE",
									"FREEMAN",
									"GABBY",
									"GARLAND",
									"GERARD",
									"HARLEY",
									"IRVIN"
								};
	private void Awake()
	{
		Instance = this;
		missionsManager = GlobalManager.Instance.missions;

		PlayerPrefs.DeleteKey("lastSelectedWeapon");

		room = GetComponent<RoomSingleplayerMenu>();
		players = new List<Player>();
		// Spawn and team code compare player team names against these two strings.
		room.team_1.teamName = "Team A";
		room.team_2.teamName = "Team B";
	}

	void Start()
	{
		EventsManager.Register(OnEvent);
		maxPlayers = missionsManager.GetCurrentMissionMaxPlayers();
		for (int i = 0; i < maxPlayers; i++)
		{
			Player p = new Player();
			// The local player starts as a spectator with no shooter, and OnRestart does not spawn
			// it until it has joined a team through SpawnPlayer.
			if (i == 0)
			{
				myPlayer = p;
				p.name = playerName;
				p.teamName = "Spectators";
			}
			else
			{
				if (missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.DEATHMATCH || 
					missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH)
				{
					p.name = GetRandomName();
				}
				else
				{
					p.name = GetRandomName();
				}
				// With maxPlayers 6, slots 1 and 2 join team A (i < 3) and slots 3 to 5 join team
				// B. In other modes the AI team name stays empty.
				if (gameMode == "TDM" || missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH)
				{
					p.teamName = i < maxPlayers / 2 ? room.team_1.teamName : room.team_2.teamName;
				}
			}
			players.Add(p);
		}

		SpawnAiPlayers();
	}

	void Update()
	{

	}

	void OnDestroy()
	{
		EventsManager.UnRegister(OnEvent);
		Instance = null;
	}

	/// <summary>
	/// Clears scores and every player's kills and deaths, then respawns everyone; the spawn methods
	/// destroy old shooters themselves.
	/// </summary>
	public void OnRestart()
	{
		Team1Score = 0;
		Team2Score = 0;

		foreach (var player in players)
		{
			player.kills = 0;
			player.deaths = 0;
		}
		if (myPlayer.teamName != "Spectators")
			SpawnPlayer( myPlayer.teamName );
		SpawnAiPlayers();
	}

	public Player GetPlayerByName(string name)
	{
		foreach (Player player in players)
		{
			// Returns the first player whose name compares equal, or null if there is none.
			if (player.name.CompareTo(name) == 0)
				return player;
		}
		return null;
	}

	public GameObject GetPlayerShooterByName(string name)
	{
		foreach (Player player in players)
		{
			if (player.name.CompareTo(name) == 0)
				return player.shooter;
		}
		return null;
	}

	public Player GetPlayerByShooter(GameObject shooter)
	{
		foreach (Player player in players)
		{
			// Matches by GameObject reference; returns null for an object that is not a current
			// shooter.
			if (player.shooter == shooter)
				return player;
		}
		return null;
	}

	/// <summary>
	/// Replaces the local player's shooter. Team A uses team A's points in team modes and all
	/// points otherwise, while any other team name uses team B's points. It then hides the room
	/// camera, publishes the shooter globally and sends PLAYER_SPAWNED with the shooter as obj1.
	/// </summary>
	public void SpawnPlayer(string teamName)
	{
		if (myPlayer.shooter)
			Destroy(myPlayer.shooter);

		room.joinedBattle = true;

		room.enableHelper.SetActive( true );

		myPlayer.teamName = teamName;
		if (teamName == room.team_1.teamName)
		{
			if (gameMode == "TDM" || missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH)
			{
				Transform spawnpoint = GetFreeSpawnPoint( room.team_1.spawnPoints );
				myPlayer.shooter = (GameObject)Instantiate(myPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
				myPlayer.shooter.name = myPlayer.name;
			}
			else
			{
				Transform spawnpoint = GetFreeSpawnPoint( room.allSpawnPoints );
				myPlayer.shooter = (GameObject)Instantiate(myPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
				myPlayer.shooter.name = myPlayer.name;
			}
		}
		else
		{
			Transform spawnpoint = GetFreeSpawnPoint( room.team_2.spawnPoints );
			myPlayer.shooter = (GameObject)Instantiate(myPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
			myPlayer.shooter.name = myPlayer.name;
		}

		room.roomCamera.SetActive(false);

		WeaponManager weaponManager = myPlayer.shooter.GetComponentInChildren<WeaponManager>();
		weaponManager.SetPlayerWeapon(string.Empty);

		GlobalManager.Instance.MyPlayerInstance = myPlayer.shooter;
		GameEventArgs spawned = new GameEventArgs(eEventType.PLAYER_SPAWNED);
		spawned.obj1 = myPlayer.shooter;
		EventsManager.SendEvent(spawned);
	}

	public void SpawnAiPlayers()
	{
		for (int i = 1; i < players.Count; i++)
		{
			SpawnAiPlayer(i);
		}
	}

	public void SpawnAiPlayer(int idx)
	{
		Player p = players[idx];
		if (p.shooter)
			Destroy(p.shooter);

		// AI players with an empty team name, as in non-team modes, fall to the else branch and
		// spawn at team B's points.
		if(p.teamName == room.team_1.teamName)
		{
			if (gameMode == "TDM" || missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH)
			{
				Transform spawnpoint = GetFreeSpawnPoint( room.team_1.spawnPoints );
				p.shooter = (GameObject)Instantiate(aiPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
				p.shooter.name = p.name;
			}
			else
			{
				Transform spawnpoint = GetFreeSpawnPoint( room.allSpawnPoints );
				p.shooter = (GameObject)Instantiate(aiPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
				p.shooter.name = p.name;
			}
		}
		else
		{
			Transform spawnpoint = GetFreeSpawnPoint( room.team_2.spawnPoints );
			p.shooter = (GameObject)Instantiate(aiPlayerPrefab, spawnpoint.position, spawnpoint.rotation);
			p.shooter.name = p.name;
		}

		// The AI may get the RPG in KILL_ENEMIES missions, or otherwise when the roll from 0 to 99
		// is above 75 (24 of 100 values).
		p.shooter.BroadcastMessage("SetWeapon", GetWeaponFromWeaponMode(false, missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.KILL_ENEMIES || Random.Range(0, 100) > 75));
		// Name labels show only above team A AI players.
		p.shooter.GetComponent<DrawPlayerName>().enabled = p.teamName == room.team_1.teamName;
		AIController.AiDifficulty difficulty = AIController.AiDifficulty.NORMAL;
		if (gameWeaponMode.Contains("Chaos") || gameWeaponMode.Contains("Impossible"))
			difficulty = AIController.AiDifficulty.HARD;
		else if (gameWeaponMode.Contains("Easy"))
			difficulty = AIController.AiDifficulty.EASY;
		p.shooter.GetComponent<AIController>().difficulty = difficulty;
		int missionProgress = missionsManager.GetCurrentMissionProgress();
		// The base roll is 60 to 69. Progress 3 adds 15 (75 to 84), and progress 10 adds 25 + 5 =
		// 30 (90 to 99). The result is clamped to 60 to 150.
		float hp = Random.Range(60, 70) + (missionProgress > 5 ? 25 + (missionProgress - 5) : missionProgress * 5);
		// Progress 10 gives 0.26 to 0.27; from progress 18 the clamp always yields 0.3.
		float damageFactor = Random.Range(0.21f, 0.22f) + 0.005f * missionProgress; // level factor
		p.shooter.GetComponent<PlayerDamage>().ChangeHP(Mathf.Clamp(hp, 60, 150));
		p.shooter.BroadcastMessage("SetWeaponDamageFactor", Mathf.Clamp(damageFactor, 0f, 0.3f));
	}

	/// <summary>
	/// Respawns a shooter by name and ignores names not in the roster. In KILL_ENEMIES missions an
	/// AI is not respawned once kills plus living AI reach the mission goal: with a goal of 25, 22
	/// kills and 3 living AI, no respawn happens.
	/// </summary>
	public void RespawnPlayer(string playerName)
	{
		if (missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.KILL_ENEMIES && playerName != myPlayer.name)
		{
			// Stop spawning if we killed enough enemies
			int enemiesToKill = missionsManager.GetCurrentMissionTodo();
			int enemiesKilled = myPlayer.kills;

			int enemiesAlive = 0;
			for (int i = 0; i < players.Count; i++)
			{
				GameManager.Player player = players[i];
				if (player.shooter != null && player != myPlayer)
				{
					PlayerDamage playerDamage = player.shooter.GetComponent<PlayerDamage>();
					if (playerDamage != null && !playerDamage.IsDead())
					{
						enemiesAlive++;
					}
				}
			}

			if (enemiesKilled + enemiesAlive >= enemiesToKill)
			{
				return;
			}
		}

		int index = -1;
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i].name.CompareTo(playerName) == 0)
			{
				index = i;
				break;
			}
		}

		if (index >= 0)
		{
			// Slot 0 is the local player and keeps its current team.
			if (index == 0)
				SpawnPlayer(myPlayer.teamName);
			else
				SpawnAiPlayer(index);
		}
	}
		
	private void OnEvent(EventsManager sender, GameEventArgs _event)
	{
	}

	/// <summary>
	/// Checks mode substrings in the order below, and the first match wins. A mode matching none,
	/// such as one containing only "Chaos", gives weapons[1]. Subtracting 1 from the range excludes
	/// the last entry, the RPG.
	/// </summary>
	public static string GetWeaponFromWeaponMode(bool player = true, bool includeRpg = false)
	{
		string weapon = weapons[1];
		if (gameWeaponMode.Contains("All weapons"))
		{
			if (player)
				weapon = weapons[1];
			else
			{
				weapon = weapons[Random.Range(0, weapons.Length - (includeRpg ? 0 : 1))];
			}
		}
		else if (gameWeaponMode.Contains("Rand"))
		{
			if (player)
				weapon = weapons[Random.Range(0, weapons.Length)];
			else
				weapon = weapons[Random.Range(0, weapons.Length - 1)];
		}
		else if (gameWeaponMode.Contains("RPG"))
		{
			weapon = weapons[5];
		}
		else if (gameWeaponMode.Contains("Sniper"))
		{
			weapon = weapons[4];
		}
		else if (gameWeaponMode.Contains("Machine gun"))
		{
			weapon = weapons[2];
		}
		else if (gameWeaponMode.Contains("Pistol"))
		{
			weapon = weapons[0];
		}
		else if (gameWeaponMode.Contains("Impossible"))
		{
			if (player)
				weapon = weapons[Random.Range(0, weapons.Length)];
			else
			{
				weapon = weapons[5];
			}
		}
		return weapon;
	}

	/// <summary>
	/// A point within 15 of any shooter is not free. One between 15 and 30 is free but not far, and
	/// one at 30 or more from all shooters is far. A shooter passed to Destroy earlier in the same
	/// frame still exists and still counts.
	/// </summary>
	public Transform GetFreeSpawnPoint(List<Transform> spawnpoints)
	{
		freeSpawnpointsFar.Clear();
		freeSpawnpoints.Clear();
		float MIN_FAR_DIST = 30;
		float MIN_DIST = 15;
		foreach (var sp in spawnpoints)
		{
			bool isFar = true;
			bool isFree = true;
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i].shooter == null)
					continue;
				float dist = Vector3.Distance(sp.position, players[i].shooter.transform.position);
				// are we too close to one player?
				if ( dist < MIN_DIST )
				{
					isFar = false;
					isFree = false;
					break;
				}
				else if ( dist < MIN_FAR_DIST )
				{
					isFar = false;
				}
			}

			if (isFar)
				freeSpawnpointsFar.Add(sp);
			if (isFree)
				freeSpawnpoints.Add(sp);
		}

		// Far points are used only when there are at least two. Otherwise a random free point is
		// picked, and if none is free, any point is picked.
		if (freeSpawnpointsFar.Count > 1)
			return freeSpawnpointsFar[Random.Range(0, freeSpawnpointsFar.Count)];
		else
			return freeSpawnpoints.Count > 0 ? freeSpawnpoints[Random.Range(0, freeSpawnpoints.Count)] : spawnpoints[Random.Range(0, spawnpoints.Count)];
	}
	public void FlyCheatToPlayer(bool enable)
	{
	}

	public void DoubleSpeedCheatToPlayer(bool enable)
	{
	}

	private string GetRandomName()
	{
		int index = UnityEngine.Random.Range(0, names.Count);
		string name = names[index];
		names.RemoveAt(index);
		return name;
	}

	public void OnNewGame()
	{

	}

	/// <summary>
	/// Team A is the friendly side, the same team whose AI players show name labels.
	/// </summary>
	public string GetFriendlyTeamName()
	{
		return room.team_1.teamName;
	}

	public string GetEnemyTeamName()
	{
		return room.team_2.teamName;
	}
}
