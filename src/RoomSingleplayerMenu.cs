/*
 * Death events drive the round. PlayerDamage's PLAYER_DEAD event reaches OnEvent, which credits
 * kills, deaths and team scores, schedules a delayed respawn and then asks CheckRoundEnd whether
 * the mission's target has been reached. Update only shows progress and runs the SURVIVE timer,
 * and it does nothing until joinedBattle is set. EndRound sets roundEnded, which stops further
 * scoring, HUD updates and pending respawns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The offline room, on the same object as GameManager. The player starts as a spectator on the
/// paused panel and joins with SpawnPlayer_SP. It counts kills and deaths, respawns the dead and
/// ends the round by the current mission's rule.
/// </summary>
public class RoomSingleplayerMenu : MonoBehaviour
{
	public TeamInfo team_1 = new TeamInfo();
	public TeamInfo team_2 = new TeamInfo();
	public List<Transform> allSpawnPoints = new List<Transform>();
	public GameObject enableHelper;
	public GameObject roomCamera;
	public float respawnDelay = 3f;

	[NonSerialized]
	public bool isPaused = true;
	[NonSerialized]
	public bool joinedBattle;
	[NonSerialized]
	public bool roundEnded;
	[NonSerialized]
	public bool m_LeaveRoom;

	private GameManager gameManager;
	private MissionsManager missions;
	/// <summary>
	/// -1 means not yet spawned. SpawnPlayer_SP sets it only on the first spawn, so the SURVIVE
	/// timer counts from the first join and not from each respawn.
	/// </summary>
	private float joinTime = -1f;

	void Awake()
	{
		// The zombie spawner only runs on the master client, which the local room makes us.
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("SinglePlayer");
		gameManager = GetComponent<GameManager>();
		missions = GlobalManager.Instance.missions;
	}

	void Start()
	{
		EventsManager.Register(OnEvent);
		if (missions.CurrentMission != null)
			NGUIGameMenu.Instance.SetMissionInfoText(missions.CurrentMission.GetDescriptionText());
	}

	void OnDestroy()
	{
		EventsManager.UnRegister(OnEvent);
	}

	void Update()
	{
		if (!joinedBattle || roundEnded)
			return;

		if (Input.GetKeyDown(KeyCode.Escape))
			isPaused = !isPaused;

		MissionsManager.MissionData mission = missions.CurrentMission;
		if (mission == null)
			return;
		if (mission.missionType == MissionsManager.MissionType.TEAM_DEATHMATCH)
		{
			NGUIGameMenu.Instance.SetInGameState(NGUIGameMenu.EInGameMenuState.TEAM_SCORE_VIEW);
			NGUIGameMenu.Instance.UpdateInGameTeamScore(gameManager.Team1Score, gameManager.Team2Score);
			return;
		}
		NGUIGameMenu.Instance.SetInGameState(NGUIGameMenu.EInGameMenuState.INFO_VIEW);
		if (mission.missionType == MissionsManager.MissionType.SURVIVE)
		{
			float timeLeft = mission.todo - (Time.time - joinTime);
			NGUIGameMenu.Instance.UpdateInGameInfoText(Mathf.CeilToInt(Mathf.Max(timeLeft, 0f)) + " s");
			if (timeLeft <= 0f)
				EndRound(true);
		}
		else
		{
			NGUIGameMenu.Instance.UpdateInGameInfoText(gameManager.myPlayer.kills + " / " + mission.todo);
		}
	}

	public void SpawnPlayer_SP()
	{
		gameManager.SpawnPlayer(team_1.teamName);
		isPaused = false;
		if (joinTime < 0f)
			joinTime = Time.time;
	}

	public void LeaveRoom()
	{
		m_LeaveRoom = true;
		missions.LeaveMission();
		Application.LoadLevel(0);
	}

	private void OnEvent(EventsManager sender, GameEventArgs _event)
	{
		// Once the round has ended, later deaths change no score.
		if (_event.nType != eEventType.PLAYER_DEAD || roundEnded)
			return;

		GameManager.Player victim = gameManager.GetPlayerByName(_event.strParam1);
		GameManager.Player shooter = gameManager.GetPlayerByName(_event.strParam2);
		// A self-kill, or a shooter whose name matches no player, gives no credit, but the
		// victim's death is still counted below.
		if (shooter != null && shooter != victim)
		{
			shooter.kills++;
			// A shooter on neither team gets the kill but no team point.
			if (shooter.teamName == team_1.teamName)
				gameManager.Team1Score++;
			else if (shooter.teamName == team_2.teamName)
				gameManager.Team2Score++;
			NGUIGameMenu.Instance.UpdateInGameTeamScore(gameManager.Team1Score, gameManager.Team2Score);
			if (shooter == gameManager.myPlayer)
				GlobalManager.Instance.OnKill();
		}
		if (victim != null)
		{
			victim.deaths++;
			if (victim == gameManager.myPlayer)
				GlobalManager.Instance.OnDeath();
			StartCoroutine(Respawn(victim.name));
		}
		CheckRoundEnd(shooter, victim);
	}

	private IEnumerator Respawn(string playerName)
	{
		yield return new WaitForSeconds(respawnDelay);
		// The round may have ended during the delay, so the dead stay down.
		if (!roundEnded)
			gameManager.RespawnPlayer(playerName);
	}

	private void CheckRoundEnd(GameManager.Player shooter, GameManager.Player victim)
	{
		MissionsManager.MissionData mission = missions.CurrentMission;
		if (mission == null)
			return;
		GameManager.Player myPlayer = gameManager.myPlayer;
		switch (mission.missionType)
		{
			case MissionsManager.MissionType.KILL_ENEMIES:
				// Only the local player's kills count, though every death triggers this check.
				if (myPlayer.kills >= mission.todo)
					EndRound(true);
				break;
			case MissionsManager.MissionType.DEATHMATCH:
				if (shooter != null && shooter.kills >= mission.todo)
					EndRound(shooter == myPlayer);
				break;
			case MissionsManager.MissionType.TEAM_DEATHMATCH:
				// Team 1 is checked first, but only one score can rise per event.
				if (gameManager.Team1Score >= mission.todo)
					EndRound(myPlayer.teamName == team_1.teamName);
				else if (gameManager.Team2Score >= mission.todo)
					EndRound(myPlayer.teamName == team_2.teamName);
				break;
			case MissionsManager.MissionType.SURVIVE:
				// Surviving is won only by the timer in Update, and the local player's own death
				// loses at once.
				if (victim == myPlayer)
					EndRound(false);
				break;
		}
	}

	private void EndRound(bool win)
	{
		roundEnded = true;
		EventsManager.SendEvent(new GameEventArgs(eEventType.GAME_END));

		// The rewards are read before EndMission clears the current mission.
		int cash = win ? missions.GetCurrentMissionCashReward() : 0;
		int xp = win ? missions.GetCurrentMissionXpReward() : 0;
		PlayerProfile profile = GlobalManager.Instance.profile;
		profile.AddCash(cash);
		profile.AddXp(xp);
		// A lost mission stays the current one, so that Restart on the end panel plays it again.
		if (win)
			missions.EndMission(true);
		GlobalManager.Instance.SaveData();
		GlobalManager.Instance.OnRoundEnded();
		NGUIGameMenu.Instance.GameEndSP(win, gameManager.myPlayer.kills, cash, xp);
	}
}
