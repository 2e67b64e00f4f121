/*
 * Tests zombie chasing, attacking, retargeting, network sync, sounds and the wave spawner. Scene()
 * loads the menu level offline in DM mode and adds an event manager and a sound manager. Zombie()
 * instantiates the prefab, and Human() makes a bare Player-faction target. Damage always goes
 * through PlayerDamage.TotalDamage. Spawner tests let a callback edit the waves, then seed Random
 * with 1 and click Join so the waves repeat from run to run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ZombieTests : EngineTest
{
	static void Scene()
	{
		GameScene.Setup();
		Engine.LoadLevel(GameScene.MenuLevel);
		GlobalManager.Instance.OnlineGame = false;
		GameManager.gameMode = "DM";
		new GameObject("EventsManager").AddComponent<EventsManager>();
		new GameObject("GameSoundManager").AddComponent<GameSoundManager>();
	}

	static ZombieAiController Zombie(Vector3 position)
	{
		return ((GameObject)Object.Instantiate(GameScene.ZombiePrefab, position, Quaternion.identity)).GetComponent<ZombieAiController>();
	}

	/// <summary>
	/// The tests treat the target's starting currentHp as 100.
	/// </summary>
	static PlayerDamage Human(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		FactionComp faction = go.AddComponent<FactionComp>();
		faction.faction = "Player";
		faction.usingPool = false;
		return go.AddComponent<PlayerDamage>();
	}

	/// <summary>
	/// 1000 damage credited to Hero, which is enough to kill every target these tests make.
	/// </summary>
	static void Kill(Component target)
	{
		target.GetComponent<PlayerDamage>().TotalDamage(1000f, "Hero", "Gun", "Body", Vector3.zero);
	}

	static string[] Played(Component zombie)
	{
		return zombie.GetComponent<AudioSource>().played.Select(c => c.name).ToArray();
	}

	/// <summary>
	/// From 20 units away, the zombie closes in and lands its only attack, Attack1, for 10 damage
	/// while inside attackDist.
	/// </summary>
	[Fact]
	public void ZombieChasesAPlayerAndHitsItInRange()
	{
		Scene();
		PlayerDamage human = Human("Hero", new Vector3(0, 0, 20));
		ZombieAiController zombie = Zombie(Vector3.zero);
		zombie.attackAnimations = new[] { "Attack1" };
		Assert.True(Engine.RunUntil(() => human.currentHp < 100f, 600));
		Assert.Equal(90f, human.currentHp);
		Assert.Equal("Attack1", zombie.currentAnimation);
		Assert.True(Vector3.Distance(zombie.transform.position, human.transform.position) < zombie.attackDist);
	}

	/// <summary>
	/// Attack2's hit lands 25 to 26 frames after m_attacking is set, not at the start of the clip,
	/// for 5 damage. Once the target is moved 10 units away, later swings do no damage.
	/// </summary>
	[Fact]
	public void HitsLandAtTheirTimeInTheAttackClipAndOnlyInRange()
	{
		Scene();
		PlayerDamage human = Human("Hero", new Vector3(0, 0, 2));
		ZombieAiController zombie = Zombie(Vector3.zero);
		zombie.attackAnimations = new[] { "Attack2" };
		Assert.True(Engine.RunUntil(() => zombie.m_attacking, 10));
		Engine.Frames(24);
		Assert.Equal(100f, human.currentHp);
		Engine.Frames(2);
		Assert.Equal(95f, human.currentHp);
		human.transform.position = new Vector3(0, 0, 10);
		Engine.Frames(60);
		Assert.Equal(95f, human.currentHp);
	}

	/// <summary>
	/// Killing one zombie leaves the other alive. The dead one plays Die and leaves the Zombie
	/// faction. After GAME_END, the survivor stays in place for 60 frames.
	/// </summary>
	[Fact]
	public void ZombieDiesOnlyOnItsOwnDeathAndFreezesOnGameEnd()
	{
		Scene();
		Human("Hero", new Vector3(0, 0, 30));
		ZombieAiController victim = Zombie(new Vector3(5, 0, 0));
		ZombieAiController other = Zombie(Vector3.zero);
		Engine.Frames(2);
		Kill(victim);
		Assert.True(victim.isDead);
		Assert.False(other.isDead);
		Assert.Equal("Die", victim.currentAnimation);
		Assert.DoesNotContain(victim.gameObject, FactionManager.GetObjectsFromFaction("Zombie"));
		EventsManager.SendEvent(new GameEventArgs(eEventType.GAME_END));
		Vector3 position = other.transform.position;
		Engine.Frames(60);
		Assert.Equal(position, other.transform.position);
	}

	/// <summary>
	/// While Other is master, this client ignores the Near spawn. After becoming master, it hears
	/// Farther, 80 units behind, which is no closer than Far at 60, so the zombie keeps moving
	/// toward +z. Only Near, announced again, turns it toward -z.
	/// </summary>
	[Fact]
	public void OnlyTheMasterRetargetsAndOnlyToACloserPlayer()
	{
		Scene();
		PhotonNetwork.CreateRoom("Room");
		PhotonNetwork.SetMasterClient(PhotonNetwork.AddPlayer("Other"));
		Human("Far", new Vector3(0, 0, 60));
		ZombieAiController zombie = Zombie(Vector3.zero);
		Engine.Frames(2);
		GameObject near = new GameObject("Near");
		near.transform.position = new Vector3(0, 0, -10);
		GameObject farther = new GameObject("Farther");
		farther.transform.position = new Vector3(0, 0, -80);
		Spawned(near);
		PhotonNetwork.SetMasterClient(PhotonNetwork.player);
		Spawned(farther);
		Engine.Frames(60);
		float z = zombie.transform.position.z;
		Assert.True(z > 0f);
		Spawned(near);
		Engine.Frames(30);
		Assert.True(zombie.transform.position.z < z);
	}

	/// <summary>
	/// Sends the same PLAYER_SPAWNED event 20 times in a row with the object in obj1.
	/// </summary>
	static void Spawned(GameObject player)
	{
		for (int i = 0; i < 20; i++)
			EventsManager.SendEvent(new GameEventArgs(eEventType.PLAYER_SPAWNED) { obj1 = player });
	}

	/// <summary>
	/// The ownerId set on the prefab before instantiating makes the first zombie another player's
	/// copy, and resetting it to 0 makes the second one local. The first update snaps the copy's
	/// position and copies the name, the HP and the elite material. The next update moves x from 5
	/// toward 15 only as far as 6.2 to 6.5 in one frame, while HP 60-25=35 applies at once.
	/// </summary>
	[Fact]
	public void RemoteCopySnapsToTheFirstUpdateThenSmoothsAndTakesNameAndHp()
	{
		Scene();
		PhotonNetwork.CreateRoom("Room");
		PhotonView prefabView = GameScene.ZombiePrefab.GetComponent<PhotonView>();
		prefabView.ownerId = PhotonNetwork.AddPlayer("Other").ID;
		ZombieAiController remote = Zombie(Vector3.zero);
		prefabView.ownerId = 0;
		ZombieAiController owned = Zombie(new Vector3(5, 0, 7));
		owned.name = "Elite Zombie";
		owned.GetComponent<PlayerDamage>().ChangeHP(60f);
		Engine.Frame();
		Send(owned, remote);
		Engine.Frame();
		Assert.Equal(new Vector3(5, 0, 7), remote.transform.position);
		Assert.Equal("Elite Zombie", remote.name);
		Assert.Equal(60f, remote.GetComponent<PlayerDamage>().currentHp);
		Assert.Equal("zombie_elite", remote.GetComponentInChildren<Renderer>().material.name);
		owned.transform.position = new Vector3(15, 0, 7);
		owned.GetComponent<PlayerDamage>().TotalDamage(25f, "Hero", "Gun", "Body", Vector3.zero);
		Send(owned, remote);
		Engine.Frame();
		Assert.InRange(remote.transform.position.x, 6.2f, 6.5f);
		Assert.Equal(35f, remote.GetComponent<PlayerDamage>().currentHp);
	}

	/// <summary>
	/// Serializes the owned zombie into a write stream and replays the same data into the remote
	/// copy's view through a reader, mimicking one network send.
	/// </summary>
	static void Send(ZombieAiController from, ZombieAiController to)
	{
		PhotonStream stream = new PhotonStream(true);
		from.photonView.Serialize(stream);
		to.photonView.Serialize(stream.ToReader());
	}

	/// <summary>
	/// With attackDist 0.5, neither zombie can reach the target. The near zombie, using its default
	/// stopping distance, is expected to attack on arrival. The far zombie stops 12 units away,
	/// outside the ten-unit window, and must never attack.
	/// </summary>
	[Fact]
	public void ZombieAttacksOnArrivalWithinTenUnitsEvenOutOfAttackRange()
	{
		Scene();
		Human("Hero", new Vector3(0, 0, 20));
		ZombieAiController near = Zombie(Vector3.zero);
		ZombieAiController far = Zombie(new Vector3(1, 0, 0));
		near.attackDist = far.attackDist = 0.5f;
		far.GetComponent<UnityEngine.AI.NavMeshAgent>().stoppingDistance = 12f;
		bool farAttacked = false;
		Assert.True(Engine.RunUntil(() => (farAttacked |= far.animationState == "attack") || near.animationState == "attack", 600));
		Engine.Frames(60);
		Assert.False(farAttacked || far.animationState == "attack");
	}

	/// <summary>
	/// A target 5000 units away keeps both zombies chasing for up to 6000 frames of 0.1 s. The
	/// level-40 walker eventually runs at maxSpeed. The crawler never enters the run state and
	/// keeps playing Crawl.
	/// </summary>
	[Fact]
	public void ChasersSprintByChanceButCrawlersNever()
	{
		Scene();
		Human("Hero", new Vector3(0, 0, 5000));
		ZombieAiController walker = Zombie(Vector3.zero);
		walker.level = 40;
		ZombieAiController crawler = Zombie(new Vector3(2, 0, 0));
		crawler.crawling = true;
		bool crawlerRan = false;
		Assert.True(Engine.RunUntil(() => (crawlerRan |= crawler.animationState == "run") || walker.animationState == "run", 6000, 0.1f));
		Assert.False(crawlerRan);
		Assert.Equal(walker.maxSpeed, walker.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);
		Assert.Equal("Crawl", crawler.currentAnimation);
	}

	/// <summary>
	/// After Alice dies and her FactionComp reports the death, the zombie must find Bob 10 units
	/// away and damage him.
	/// </summary>
	[Fact]
	public void ZombieDropsADeadTargetAndPicksAnother()
	{
		Scene();
		PlayerDamage first = Human("Alice", new Vector3(0, 0, 2));
		ZombieAiController zombie = Zombie(Vector3.zero);
		Engine.Frames(2);
		PlayerDamage second = Human("Bob", new Vector3(10, 0, 0));
		Kill(first);
		first.GetComponent<FactionComp>().OnDeath();
		Assert.True(Engine.RunUntil(() => second.currentHp < 100f, 600));
	}

	/// <summary>
	/// One idle growl plays within 60 frames and no other by frame 420. A second growl plays by
	/// frame 480, and the die cry follows the frame after the kill.
	/// </summary>
	[Fact]
	public void ZombieGrowlsWhileIdleAndCriesWhenItDies()
	{
		Scene();
		ZombieAiController zombie = Zombie(Vector3.zero);
		Engine.Frames(60);
		Assert.Equal(new[] { "zombie_idle" }, Played(zombie));
		Engine.Frames(360);
		Assert.Single(Played(zombie));
		Engine.Frames(60);
		Kill(zombie);
		Engine.Frame();
		Assert.Equal(new[] { "zombie_idle", "zombie_idle", "zombie_die" }, Played(zombie));
	}

	/// <summary>
	/// Two idle zombies 30 units apart give a single growl in 60 frames. Attacking plays the attack
	/// sound at once. One more sound plays within 150 frames, none in the next 210, and the fourth
	/// sound, an attack, plays within 90 more.
	/// </summary>
	[Fact]
	public void GrowlsShareOneTicketAndAttackSoundsRepeatOnTheirTimer()
	{
		Scene();
		ZombieAiController zombie = Zombie(Vector3.zero);
		ZombieAiController other = Zombie(new Vector3(30, 0, 0));
		Engine.Frames(60);
		Assert.Single(Played(zombie).Concat(Played(other)));
		Human("Hero", new Vector3(0, 0, 2));
		Assert.True(Engine.RunUntil(() => zombie.m_attacking, 120));
		Assert.Equal(new[] { "zombie_idle", "zombie_attack" }, Played(zombie));
		Engine.Frames(150);
		Assert.Equal(3, Played(zombie).Length);
		Engine.Frames(210);
		Assert.Equal(3, Played(zombie).Length);
		Engine.Frames(90);
		Assert.Equal("zombie_attack", Played(zombie)[3]);
	}

	/// <summary>
	/// The setup callback runs after the game scene loads and before Join, so its wave edits are in
	/// place before the first spawn.
	/// </summary>
	ZombieSpawner Join(System.Action<ZombieSpawner> setup)
	{
		LoadGame();
		ZombieSpawner spawner = (ZombieSpawner)Object.FindObjectOfType(typeof(ZombieSpawner));
		setup(spawner);
		Random.InitState(1);
		NGUIGameMenu.Instance.menuButtons.Find(b => b.name == "Join").Click();
		return spawner;
	}

	static ZombieAiController[] Alive()
	{
		return Object.FindObjectsOfType(typeof(ZombieAiController)).Cast<ZombieAiController>().Where(z => !z.isDead).ToArray();
	}

	/// <summary>
	/// Waits up to 900 frames for the spawner to report exactly count alive. It then waits one more
	/// frame, kills every living zombie and returns them.
	/// </summary>
	static ZombieAiController[] KillWave(ZombieSpawner spawner, int count)
	{
		Assert.True(Engine.RunUntil(() => spawner.GetZombiesAliveCount() == count, 900));
		Engine.Frame();
		ZombieAiController[] zombies = Alive();
		foreach (ZombieAiController zombie in zombies)
			Kill(zombie);
		return zombies;
	}

	/// <summary>
	/// HP and damage are compared to 3 decimal places.
	/// </summary>
	static void AssertStats(ZombieAiController zombie, int level, float hp, float damage)
	{
		Assert.Equal(level, zombie.level);
		Assert.Equal(hp, zombie.GetComponent<PlayerDamage>().hp, 3);
		Assert.Equal(damage, zombie.damage, 3);
	}

	/// <summary>
	/// Wave 1 stays capped at 3 alive even 120 frames later, with every zombie at level 1, 13.5 HP
	/// and 3 damage. Clearing the wave shows "Wave 2" and brings 4 alive at level 2.
	/// </summary>
	[Fact]
	public void FirstWaveSpawnsUpToTheAliveCapAtItsLevelThenTheNextWaveComes()
	{
		ZombieSpawner spawner = Join(s => { });
		Assert.True(Engine.RunUntil(() => spawner.GetZombiesAliveCount() == 3, 600));
		Engine.Frames(120);
		ZombieAiController[] zombies = Alive();
		Assert.Equal(3, zombies.Length);
		Assert.Equal("Wave 1", NGUIGameMenu.Instance.waveLabel.text);
		foreach (ZombieAiController zombie in zombies)
			AssertStats(zombie, 1, 13.5f, 3f);
		Kill(zombies[0]);
		// The dead zombie's object still exists 290 frames after the kill and is destroyed by
		// frame 310. Unity's bool conversion turns false once the object is destroyed.
		Engine.Frames(290);
		Assert.True(zombies[0]);
		Engine.Frames(20);
		Assert.False(zombies[0]);
		Assert.Equal(3, KillWave(spawner, 3).Length);
		Engine.Frame();
		Assert.Equal("Wave 2", NGUIGameMenu.Instance.waveLabel.text);
		Assert.True(Engine.RunUntil(() => Alive().Length == 4, 600));
		AssertStats(Alive()[0], 2, 18f, 4.8f);
	}

	/// <summary>
	/// Every wave spawns 8 with 8 alive and has its quotas zeroed. Wave 1 is then set to all
	/// crawlers, wave 2 to one runner and wave 3 to one elite. The elite is named "Elite Zombie"
	/// and has higher HP and damage than the normal level-3 zombies.
	/// </summary>
	[Fact]
	public void WavesMeetTheirCrawlerRunnerAndEliteQuotas()
	{
		ZombieSpawner spawner = Join(s =>
		{
			foreach (ZombieSpawner.ZombieWave wave in s.zombieWaves)
			{
				wave.spawnCount = wave.aliveCount = 8;
				wave.crawlers = wave.runners = wave.elites = 0;
			}
			s.zombieWaves[0].crawlers = 8;
			s.zombieWaves[1].runners = 1;
			s.zombieWaves[2].elites = 1;
		});
		Assert.Equal(8, KillWave(spawner, 8).Count(z => z.crawling));
		Assert.Single(KillWave(spawner, 8), z => z.attackRunning);
		ZombieAiController[] third = KillWave(spawner, 8);
		ZombieAiController elite = Assert.Single(third, z => z.isElite);
		Assert.Equal("Elite Zombie", elite.name);
		AssertStats(elite, 3, 90f, 13.2f);
		AssertStats(third.First(z => !z.isElite), 3, 22.5f, 6.6f);
	}

	/// <summary>
	/// DOOM ignores the runner quota and spawns level-11 zombies with maxSpeed between 9.2 and
	/// 10.3. Back in DM, nothing spawns for 540 frames. Then exactly 3 come and stay, at level 4.
	/// </summary>
	[Fact]
	public void DoomRaisesTheLevelWithoutRunnersAndDeathmatchKeepsThreeAlive()
	{
		ZombieSpawner spawner = Join(s =>
		{
			s.zombieWaves[0].aliveCount = s.zombieWaves[0].runners = 4;
			PhotonNetwork.room.customProperties["GameMode"] = "DOOM";
		});
		ZombieAiController[] doom = KillWave(spawner, 4);
		Assert.DoesNotContain(doom, z => z.attackRunning);
		AssertStats(doom[0], 11, 28.5f, 18f);
		Assert.InRange(doom[0].maxSpeed, 9.2f, 10.3f);
		PhotonNetwork.room.customProperties["GameMode"] = "DM";
		Engine.Frames(540);
		Assert.Empty(Alive());
		Assert.True(Engine.RunUntil(() => Alive().Length == 3, 240));
		Engine.Frames(120);
		Assert.Equal(3, Alive().Length);
		AssertStats(Alive()[0], 4, 21f, 10.5f);
	}

	/// <summary>
	/// Play starts at CurrentWave 7, which is the eighth wave, spawning 2 with 1 alive at a time.
	/// GAME_END stops spawning. Re-enabling lets the second zombie appear under "Wave 8", and once
	/// it dies offline spawning reports finished.
	/// </summary>
	[Fact]
	public void SpawningStopsOnGameEndAndAfterTheEighthWaveOffline()
	{
		ZombieSpawner spawner = Join(s =>
		{
			PhotonNetwork.room.customProperties["CurrentWave"] = 7;
			s.zombieWaves[7].spawnCount = 2;
			s.zombieWaves[7].aliveCount = 1;
		});
		KillWave(spawner, 1);
		EventsManager.SendEvent(new GameEventArgs(eEventType.GAME_END));
		Engine.Frames(600);
		Assert.Empty(Alive());
		spawner.SpawnEnable = true;
		KillWave(spawner, 1);
		Assert.Equal("Wave 8", NGUIGameMenu.Instance.waveLabel.text);
		Engine.Frames(600);
		Assert.Empty(Alive());
		Assert.True(spawner.SpawnFinished);
	}
}
