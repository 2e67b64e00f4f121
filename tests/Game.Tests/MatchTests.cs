/*
 * GameTest adds a running game to EngineTest. Load plays the offline menu into a mission;
 * LoadOnline creates a Photon room with a game mode and loads the game level online. Both stop the
 * zombie spawner and record every EventsManager event into events. Click presses the active menu
 * button with a given name, and Kill deals 1000 pistol damage to a player's shooter. Dispose
 * unregisters the recorder and puts the static game settings back to their defaults so later tests
 * start alike. MatchTests uses these helpers to check spawning, weapon modes, respawn, restart,
 * spawn point choice, each mission type's win and loss rules, and bot patrols.
 */
using System.Collections.Generic;
using System.Linq;
using GalraTix;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Mission = MissionsManager.MissionType;

public abstract class GameTest : EngineTest
{
	/// <summary>
	/// Filled by Record in the order EventsManager raises events, so the newest is last.
	/// </summary>
	protected readonly List<GameEventArgs> events = new List<GameEventArgs>();

	protected GameManager Load(Mission type, int progress = 1)
	{
		LoadGame(type, progress);
		return Started();
	}

	protected void LoadOnline(string mode)
	{
		GameScene.Setup();
		Engine.LoadLevel(GameScene.MenuLevel);
		PhotonNetwork.CreateRoom("Arena");
		PhotonNetwork.room.customProperties["GameMode"] = mode;
		GlobalManager.Instance.OnlineGame = true;
		Engine.LoadLevel(GameScene.GameLevel);
		Started();
		Engine.Frames(5);
	}

	private GameManager Started()
	{
		// With spawning off, zombies cannot spawn in during a test.
		GameObject.Find("ZombieSpawner").GetComponent<ZombieSpawner>().SpawnEnable = false;
		EventsManager.Register(Record);
		return GameManager.Instance;
	}

	private void Record(EventsManager sender, GameEventArgs e)
	{
		events.Add(e);
	}

	protected int Count(eEventType type)
	{
		return events.Count(e => e.nType == type);
	}

	protected static void Click(string button)
	{
		// Only an active button matches, so a name shared by several panels resolves to the one on
		// screen; if none is active, Find returns null and Click throws.
		NGUIGameMenu.Instance.menuButtons.Find(b => b.name == button && b.gameObject.activeSelf).Click();
	}

	protected static void Kill(GameManager.Player victim, string shooter)
	{
		victim.shooter.GetComponent<PlayerDamage>().TotalDamage(1000f, shooter, "Pistol", "Body", Vector3.zero);
	}

	public override void Dispose()
	{
		EventsManager.UnRegister(Record);
		// These settings are static, and tests change them, so they are reset here.
		GameManager.gameMode = "DM";
		GameManager.gameWeaponMode = "All weapons";
		GlobalManager.AUTO_AIM = true;
		MultiplayerChat.chatEnabled = true;
		base.Dispose();
	}
}

public class MatchTests : GameTest
{
	[Fact]
	public void MissionBotsSpawnArmedAndTheSpectatorJoinsOnClick()
	{
		GameManager gm = Load(Mission.KILL_ENEMIES);
		// A KILL_ENEMIES mission starts with the local player as a spectator with no shooter, plus
		// two bots spawned more than 14 units apart.
		Assert.Equal(3, gm.players.Count);
		Assert.Equal("Spectators", gm.myPlayer.teamName);
		Assert.Null(gm.myPlayer.shooter);
		GameObject a = gm.players[1].shooter, b = gm.players[2].shooter;
		Assert.Equal(gm.players[1].name, a.name);
		Assert.NotEqual(a.name, b.name);
		Assert.True(Vector3.Distance(a.transform.position, b.transform.position) > 14f);
		AIController ai = a.GetComponent<AIController>();
		Assert.Contains(ai.weapon, GameManager.weapons);
		Assert.Equal(AIController.AiDifficulty.NORMAL, ai.difficulty);
		// At progress 1 the bots are NORMAL, with a damage factor near 0.22 and between 65 and 74
		// hp.
		Assert.InRange(ai.weaponDamageFactor, 0.215f, 0.225f);
		Assert.InRange(a.GetComponent<PlayerDamage>().hp, 65f, 74f);
		Assert.Same(b, gm.GetPlayerShooterByName(b.name));
		Assert.Same(gm.players[1], gm.GetPlayerByShooter(a));
		Assert.Null(gm.GetPlayerByName("Nobody"));

		// Join moves the player to Team A and spawns a Shotgun shooter named Player more than 29
		// units from both bots. It also raises one PLAYER_SPAWNED and turns off the room camera.
		Click("Join");
		GameObject me = gm.myPlayer.shooter;
		Assert.Equal("Team A", gm.myPlayer.teamName);
		Assert.Equal("Player", me.name);
		Assert.Same(me, GlobalManager.Instance.MyPlayerInstance);
		Assert.Same(me, events.Single(e => e.nType == eEventType.PLAYER_SPAWNED).obj1);
		Assert.Equal("Shotgun", me.GetComponentInChildren<WeaponManager>().currentWeapon);
		Assert.False(gm.room.roomCamera.activeSelf);
		Assert.True(Vector3.Distance(me.transform.position, a.transform.position) > 29f);
		Assert.True(Vector3.Distance(me.transform.position, b.transform.position) > 29f);
	}

	[Fact]
	public void TeamDeathmatchSplitsBotsIntoTeamsAtTheirSpawnPoints()
	{
		GameManager gm = Load(Mission.TEAM_DEATHMATCH);
		Click("Join");
		// TDM has six players, three per team. Each shooter stands within 1 unit of one of its own
		// team's spawn points, and only bots on the player's Team A show their names.
		Assert.Equal(new[] { "Team A", "Team A", "Team A", "Team B", "Team B", "Team B" }, gm.players.Select(p => p.teamName));
		foreach (GameManager.Player p in gm.players)
		{
			List<Transform> points = p.teamName == "Team A" ? gm.room.team_1.spawnPoints : gm.room.team_2.spawnPoints;
			Assert.Contains(points, t => Vector3.Distance(t.position, p.shooter.transform.position) < 1f);
			if (p != gm.myPlayer)
				Assert.Equal(p.teamName == "Team A", p.shooter.GetComponent<DrawPlayerName>().enabled);
		}
	}

	[Fact]
	public void WeaponModeSetsWeaponsAndBotDifficulty()
	{
		// Easy Sniper gives both bots and player the Sniper and makes the bots EASY.
		GameManager.gameWeaponMode = "Easy Sniper";
		GameManager gm = Load(Mission.KILL_ENEMIES);
		AIController ai = gm.players[1].shooter.GetComponent<AIController>();
		Assert.Equal("Sniper", ai.weapon);
		Assert.Equal(AIController.AiDifficulty.EASY, ai.difficulty);
		Click("Join");
		Assert.Equal("Sniper", gm.myPlayer.shooter.GetComponentInChildren<WeaponManager>().currentWeapon);
		// Changing the mode affects only bots spawned afterwards: the respawned bot gets the RPG
		// and HARD.
		GameManager.gameWeaponMode = "Impossible";
		gm.SpawnAiPlayer(1);
		ai = gm.players[1].shooter.GetComponent<AIController>();
		Assert.Equal("RPG", ai.weapon);
		Assert.Equal(AIController.AiDifficulty.HARD, ai.difficulty);

		// The player's weapon for each mode; an unknown mode falls back to the Shotgun, as All
		// weapons does.
		string[] modes = { "RPG Sniper", "Machine gun", "Pistol", "Unknown", "All weapons" };
		string[] expected = { "RPG", "Minigun", "Pistol", "Shotgun", "Shotgun" };
		for (int i = 0; i < modes.Length; i++)
		{
			GameManager.gameWeaponMode = modes[i];
			Assert.Equal(expected[i], GameManager.GetWeaponFromWeaponMode());
		}
		List<string> botWeapons = new List<string>();
		// Bot picks, with the first argument false, vary over five weapons across 100 draws but
		// never include the RPG unless the second argument is true; the Rand mode excludes it too.
		for (int i = 0; i < 100; i++)
			botWeapons.Add(GameManager.GetWeaponFromWeaponMode(false));
		Assert.DoesNotContain("RPG", botWeapons);
		Assert.Equal(5, botWeapons.Distinct().Count());
		Assert.Contains("RPG", Enumerable.Range(0, 100).Select(i => GameManager.GetWeaponFromWeaponMode(false, true)));
		GameManager.gameWeaponMode = "Rand";
		Assert.DoesNotContain("RPG", Enumerable.Range(0, 100).Select(i => GameManager.GetWeaponFromWeaponMode(false)));
	}

	[Fact]
	public void KillEnemiesRespawnsBotsOnlyUntilTheKillsAreCovered()
	{
		GameManager gm = Load(Mission.KILL_ENEMIES);
		GameManager.Player bot = gm.players[1];
		GameObject body = bot.shooter;
		// The mission needs 3 kills, as the 2 / 3 label below shows. At 1 kill a dead bot is
		// replaced by a new body; at 2 kills, with the other bot still alive to cover the last
		// kill, it stays dead, and an unknown name changes nothing.
		body.GetComponent<PlayerDamage>().currentHp = 0f;
		gm.myPlayer.kills = 1;
		gm.RespawnPlayer(bot.name);
		Assert.NotSame(body, bot.shooter);
		body = bot.shooter;
		body.GetComponent<PlayerDamage>().currentHp = 0f;
		gm.myPlayer.kills = 2;
		gm.RespawnPlayer(bot.name);
		Assert.Same(body, bot.shooter);
		gm.myPlayer.kills = 0;
		gm.RespawnPlayer("Nobody");
		Assert.Same(body, bot.shooter);
	}

	[Fact]
	public void RestartClearsScoresAndRespawnsOnlyJoinedPlayers()
	{
		GameManager gm = Load(Mission.DEATHMATCH);
		gm.Team1Score = 4;
		gm.players[1].kills = 3;
		gm.players[2].deaths = 2;
		GameObject bot = gm.players[1].shooter;
		// OnRestart zeroes team score, kills and deaths and leaves the unjoined spectator without
		// a shooter. The bots get new bodies, and the old ones are gone after a frame.
		gm.OnRestart();
		Assert.Equal(0, gm.Team1Score);
		Assert.All(gm.players, p => Assert.Equal(0, p.kills + p.deaths));
		Assert.Null(gm.myPlayer.shooter);
		Engine.Frame();
		Assert.True(bot == null);
		Assert.NotNull(gm.players[1].shooter);

		Click("Join");
		GameObject me = gm.myPlayer.shooter;
		// A joined player is respawned into a new body and keeps Team A.
		gm.OnRestart();
		Assert.NotSame(me, gm.myPlayer.shooter);
		Assert.Equal("Team A", gm.myPlayer.teamName);
	}

	[Fact]
	public void FreeSpawnPointPrefersFarThenFreeThenAny()
	{
		GameManager gm = Load(Mission.KILL_ENEMIES);
		foreach (GameManager.Player p in gm.players.Skip(1))
			p.shooter.transform.position = Vector3.zero;
		// All bots are at the origin. With points at x 5, 20, 40 and 50, every pick is 40 or 50;
		// with 5, 20 and 40, the pick can be 20 but never 5; with only 5 and 10, both are picked.
		Assert.All(Picks(gm, 5, 20, 40, 50), x => Assert.True(x >= 40f));
		List<float> free = Picks(gm, 5, 20, 40);
		Assert.DoesNotContain(5f, free);
		Assert.Contains(20f, free);
		Assert.Equal(2, Picks(gm, 5, 10).Distinct().Count());
	}

	private static List<float> Picks(GameManager gm, params float[] xs)
	{
		List<Transform> points = xs.Select(x => new GameObject("P").transform).ToList();
		for (int i = 0; i < xs.Length; i++)
			points[i].position = new Vector3(xs[i], 0, 0);
		// Forty picks per point set let the random choice among candidates show up in the Contains
		// and Distinct checks.
		return Enumerable.Range(0, 40).Select(i => gm.GetFreeSpawnPoint(points).position.x).ToList();
	}

	[Fact]
	public void KillEnemiesMissionIsWonAtItsKillCountWithRewards()
	{
		GameManager gm = Load(Mission.KILL_ENEMIES);
		PlayerProfile profile = GlobalManager.Instance.profile;
		int cash = profile.Cash, xp = profile.Xp, kills = profile.TotalKills;
		NGUIGameMenu menu = NGUIGameMenu.Instance;
		Click("Join");
		Kill(gm.players[1], "Player");
		Kill(gm.players[2], "Player");
		// After two kills the label reads 2 / 3, and the first bot stays dead through 60 frames.
		Engine.Frames(60);
		Assert.Equal("2 / 3", menu.inGameInfoLabel.text);
		Assert.Equal(1, gm.players[1].deaths);
		Assert.True(gm.players[1].shooter.GetComponent<PlayerDamage>().IsDead());
		Engine.Frames(150);
		// The bot is back after 150 more frames. The third kill ends the mission once and pays 250
		// cash and 1000 xp, adds 3 kills and raises progress from 1 to 2.
		Kill(gm.players[1], "Player");
		Assert.Equal(1, Count(eEventType.GAME_END));
		Assert.Equal(cash + 250, profile.Cash);
		Assert.Equal(xp + 1000, profile.Xp);
		Assert.Equal(kills + 3, profile.TotalKills);
		Assert.Equal(2, profile.MissionProgressOne);
		// The win panel is up 250 frames later, and the killed bot is not respawned after the win.
		Engine.Frames(250);
		Assert.True(menu.endSpPanelWin.gameObject.activeSelf);
		Assert.Equal("Kills: 3\nReward: 250 $\n+1000 Xp", menu.gameEndedSpWinLabel.text);
		Assert.True(gm.players[1].shooter.GetComponent<PlayerDamage>().IsDead());
	}

	[Fact]
	public void TheDeadPlayerRespawnsAfterTheDelayWhileEnemiesRemain()
	{
		GameManager gm = Load(Mission.KILL_ENEMIES);
		Click("Join");
		Kill(gm.players[1], "Player");
		Engine.Frames(200);
		GameObject me = gm.myPlayer.shooter;
		Kill(gm.myPlayer, gm.players[2].name);
		Assert.Equal(1, gm.myPlayer.deaths);
		// The dead player keeps the same body through 170 frames and is alive again within 20
		// more.
		Engine.Frames(170);
		Assert.Same(me, gm.myPlayer.shooter);
		Engine.Frames(20);
		Assert.False(gm.myPlayer.shooter.GetComponent<PlayerDamage>().IsDead());
	}

	[Fact]
	public void DeathmatchIsLostWhenABotReachesTheKillCount()
	{
		GameManager gm = Load(Mission.DEATHMATCH);
		Click("Join");
		GameManager.Player bot = gm.players[1];
		bot.kills = 14;
		// A bot at 14 kills that kills itself gets a death but no kill.
		Kill(bot, bot.name);
		Assert.Equal(14, bot.kills);
		Assert.Equal(1, bot.deaths);
		// The bot's kill of the player ends the game once and leaves progress at 1; kills by the
		// player after the end no longer count.
		Kill(gm.myPlayer, bot.name);
		Assert.Equal(1, Count(eEventType.GAME_END));
		Assert.Equal(1, GlobalManager.Instance.profile.MissionProgressOne);
		Kill(gm.players[2], "Player");
		Assert.Equal(0, gm.myPlayer.kills);
		Engine.Frames(30);
		Assert.True(NGUIGameMenu.Instance.endSpPanelLose.gameObject.activeSelf);
		Assert.Equal("Kills: 0\nReward: 0 $\n+0 Xp", NGUIGameMenu.Instance.gameEndedSpLoseLabel.text);
	}

	[Fact]
	public void TeamDeathmatchIsWonByTheTeamScore()
	{
		GameManager gm = Load(Mission.TEAM_DEATHMATCH);
		NGUIGameMenu menu = NGUIGameMenu.Instance;
		Click("Join");
		Engine.Frame();
		Assert.True(menu.inGameTeamScoreView.activeSelf);
		Assert.Equal("0 : 0", menu.inGameBlueScoreLabel.text + " : " + menu.inGameRedScoreLabel.text);
		// A Team B player's kill raises the red label, so Team B shows in red and Team A in blue.
		Kill(gm.players[1], gm.players[4].name);
		Assert.Equal("1", menu.inGameRedScoreLabel.text);
		// Team1Score at 14 plus one Team A kill reaches 15, which wins the mission and raises
		// progress to 2.
		gm.Team1Score = 14;
		Kill(gm.players[5], gm.players[2].name);
		Assert.Equal("15", menu.inGameBlueScoreLabel.text);
		Assert.Equal(1, Count(eEventType.GAME_END));
		Assert.Equal(2, GlobalManager.Instance.profile.MissionProgressOne);
	}

	[Fact]
	public void SurviveIsWonAfterItsSecondsFromJoining()
	{
		GameManager gm = Load(Mission.SURVIVE);
		// Twenty one-second frames before joining do not count toward the time.
		Engine.Frames(20, 1f);
		Click("Join");
		// Forty-nine seconds after Join the label reads 1 s, and the fiftieth second ends the
		// mission, so the timer starts at Join.
		Engine.Frames(49, 1f);
		Assert.Equal("1 s", NGUIGameMenu.Instance.inGameInfoLabel.text);
		Assert.Equal(0, Count(eEventType.GAME_END));
		Engine.Frame(1f);
		Assert.Equal(1, Count(eEventType.GAME_END));
		Assert.Equal(2, GlobalManager.Instance.profile.MissionProgressOne);
	}

	[Fact]
	public void SurviveIsLostAtThePlayersDeath()
	{
		GameManager gm = Load(Mission.SURVIVE);
		Click("Join");
		// The player's death ends SURVIVE at once and leaves progress at 1.
		Kill(gm.myPlayer, gm.players[1].name);
		Assert.Equal(1, Count(eEventType.GAME_END));
		Assert.Equal(1, GlobalManager.Instance.profile.MissionProgressOne);
	}

	[Fact]
	public void BotsPatrolToFreeWaypointsAndReleaseThemWhenReplaced()
	{
		GameManager gm = Load(Mission.KILL_ENEMIES);
		AiWaypoint[] points = Object.FindObjectsOfType(typeof(AiWaypoint)).Cast<AiWaypoint>().ToArray();
		// Each of the two bots holds one waypoint from the start.
		Assert.Equal(2, points.Count(w => !w.IsFree()));
		bool[] reached = new bool[2];
		// Each bot must at some point stand within 1 unit of a held waypoint; frames of 0.1 s are
		// run, at most 600 of them.
		Assert.True(Engine.RunUntil(() =>
		{
			for (int i = 0; i < 2; i++)
				reached[i] |= points.Any(w => !w.IsFree() && Vector3.Distance(w.transform.position, gm.players[i + 1].shooter.transform.position) < 1f);
			return reached.All(r => r);
		}, 600, 0.1f));
		// Spawning a bot anew still leaves exactly two waypoints held, so the replaced body's
		// waypoint was released.
		gm.SpawnAiPlayer(1);
		Engine.Frames(2);
		Assert.Equal(2, points.Count(w => !w.IsFree()));
	}

	[Fact]
	public void PatrollingBotWaitsGlancesTurnsToAShotAndMovesOn()
	{
		AiWaypoint a = null, b = null, c = null;
		AIController ai = null;
		Engine.Build(() =>
		{
			a = Waypoint(0f);
			b = Waypoint(30f);
			c = Waypoint(-30f);
			ai = Bot(new Vector3(0, 0, -3));
		});
		// The waypoint at -30 is taken in advance, so after one frame the bot, starting near the
		// one at 0, is expected to head for the one at 30.
		c.Occupy();
		Engine.Frame();
		Assert.False(b.IsFree());
		// The bot stops at the waypoint to wait.
		Assert.True(Engine.RunUntil(() => ai.GetComponent<NavMeshAgent>().isStopped, 1000));
		Engine.Frames(20);
		// While waiting it glances around, and after 20 frames it faces close to -X.
		Assert.True(ai.transform.forward.x < -0.9f);
		// The shot at (30,0,100) lies straight ahead along +Z from the waypoint at (30,0,0); the
		// bot turns to face it without leaving the waypoint.
		ai.GetComponent<Brain>().OnEvent(new AIGenericEvent("OnFireRemote") { dataVector = new Vector3(30, 0, 100) });
		Engine.Frames(20);
		Assert.True(ai.transform.forward.z > 0.9f);
		Assert.True(Vector3.Distance(ai.transform.position, b.transform.position) < 1f);
		// The bot then moves on and holds the waypoint at 0, the only other one not taken.
		Assert.True(Engine.RunUntil(() => Vector3.Distance(ai.transform.position, b.transform.position) > 2f, 1000, 0.05f));
		Assert.False(a.IsFree());
		Vector3 deathPosition = ai.transform.position;
		// A killed bot stays where it died and frees both waypoints it held.
		ai.gameObject.AddComponent<PlayerDamage>().TotalDamage(1000f, "Player", "Pistol", "Body", Vector3.zero);
		Engine.Frames(20);
		Assert.Equal(deathPosition, ai.transform.position);
		Assert.True(a.IsFree() && b.IsFree());

		// A bot killed while it turns to a shot keeps the facing that it died with.
		ai = Bot(Vector3.zero);
		Assert.True(Engine.RunUntil(() => ai.GetComponent<NavMeshAgent>().isStopped, 1000, 0.05f));
		ai.GetComponent<Brain>().OnEvent(new AIGenericEvent("OnFireRemote") { dataVector = ai.transform.position + new Vector3(0, 0, 100) });
		Engine.Frames(2);
		// Two frames into its turn toward the shot, the bot's facing is recorded just before the
		// lethal hit.
		Vector3 deathFacing = ai.transform.forward;
		ai.gameObject.AddComponent<PlayerDamage>().TotalDamage(1000f, "Player", "Pistol", "Body", Vector3.zero);
		Engine.Frames(20);
		Assert.Equal(deathFacing, ai.transform.forward);
	}

	private static AIController Bot(Vector3 position)
	{
		GameObject bot = new GameObject("Bot");
		bot.transform.position = position;
		// A stop distance of 0.5 lets a bot count as arrived within the 1-unit checks against
		// waypoint positions.
		bot.AddComponent<NavMeshAgent>().stoppingDistance = 0.5f;
		bot.AddComponent<Brain>();
		AIController ai = bot.AddComponent<AIController>();
		// The high turn rate is needed because the patrol test expects turns to finish within its
		// 20-frame waits.
		ai.rotationSpeed = 720f;
		return ai;
	}

	private static AiWaypoint Waypoint(float x)
	{
		GameObject point = new GameObject("Waypoint");
		point.transform.position = new Vector3(x, 0, 0);
		return point.AddComponent<AiWaypoint>();
	}
}
