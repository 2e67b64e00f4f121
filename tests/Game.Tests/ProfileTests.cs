/*
 * Checks login, save and load, kill-streak voice lines, mission progress, XP levels, cash and item
 * lookups on GlobalManager and PlayerProfile, using PlayerPrefs as the store that links saving and
 * loading. Tests that need the manager load the menu scene. Profile-only tests build a bare
 * PlayerProfile on a new GameObject. Values written by one step are read back by a later load, so
 * the order of save, logout, reset and load calls in each test matters.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProfileTests : EngineTest
{
	/// <summary>
	/// Sets up the scene and loads the menu level so that GlobalManager.Instance exists together
	/// with its profile and missions.
	/// </summary>
	private GlobalManager Menu()
	{
		GameScene.Setup();
		Engine.LoadLevel(GameScene.MenuLevel);
		return GlobalManager.Instance;
	}

	/// <summary>
	/// Time scale 0 with 0.02 s frames shows that the wait runs on real time. A request sets
	/// waitingForServer and zeroes cash at once. A second request starts at 0.08 s. The test
	/// expects it to be still waiting 0.08 s after that second request and logged in as Tester
	/// after 0.12 s.
	/// </summary>
	[Fact]
	public void RegisterRequestLogsInAfterATenthOfASecondOfRealTime()
	{
		GlobalManager global = Menu();
		global.profile.Cash = 50;
		Time.timeScale = 0f;
		global.StartCoroutine(global.RequestRegisterData("Ann", false, false, false, false));
		Assert.True(global.waitingForServer);
		Assert.Equal(0, global.profile.Cash);
		Engine.Frames(4, 0.02f);
		global.StartCoroutine(global.RequestRegisterData("Tester", false, false, false, false));
		Engine.Frames(4, 0.02f);
		Assert.True(global.waitingForServer);
		Engine.Frames(2, 0.02f);
		Assert.False(global.waitingForServer);
		Assert.True(global.isLoggedIn);
		Assert.Equal("Tester", global.profile.PlayerName);
	}

	[Fact]
	public void LogOutResetsOnceAndDataPassesToTheProfile()
	{
		GlobalManager global = Menu();
		global.StartCoroutine(global.RequestRegisterData("Tester", false, false, false, false));
		Engine.RunUntil(() => !global.waitingForServer, 60);
		global.profile.Cash = 300;
		// Cash is saved under MaskedForcesCash and the name under Username.
		global.SaveData();
		Assert.Equal(300, PlayerPrefs.GetInt("MaskedForcesCash"));
		Assert.Equal("Tester", PlayerPrefs.GetString("Username"));
		// The first LogOut clears the name and cash. The second runs while logged out and leaves
		// the new cash of 10 untouched. LoadData(true) then restores 300 and the name from the
		// prefs.
		global.LogOut();
		Assert.False(global.isLoggedIn);
		Assert.Equal("", global.profile.PlayerName);
		Assert.Equal(0, global.profile.Cash);
		global.profile.Cash = 10;
		global.LogOut();
		Assert.Equal(10, global.profile.Cash);
		global.LoadData(true);
		Assert.Equal(300, global.profile.Cash);
		Assert.Equal("Tester", global.profile.PlayerName);
	}

	/// <summary>
	/// Four kills, a death and one more kill. The voice is expected to play the kill line for kills
	/// one and two and the on-fire line for three and four. The death resets the streak, so the
	/// fifth kill plays the kill line again. Clips are compared by the four characters starting at
	/// index 3.
	/// </summary>
	[Fact]
	public void KillStreakBarksKillTwiceThenOnFireUntilDeath()
	{
		LoadGame();
		GlobalManager global = GlobalManager.Instance;
		AudioSource voice = VOManager.Instance.GetComponent<AudioSource>();
		int kills = global.profile.TotalKills;
		for (int i = 0; i < 4; i++)
			global.OnKill();
		global.OnDeath();
		global.OnKill();
		Assert.Equal(kills + 5, global.profile.TotalKills);
		Assert.Equal(new[] { "kill", "kill", "onfi", "onfi", "kill" }, voice.played.Select(c => c.name.Substring(3, 4)));
	}

	/// <summary>
	/// Reloading missions under different random seeds must give the same id, type and map each
	/// time, so the picks follow stored progress and not Random.
	/// </summary>
	[Fact]
	public void MissionsFollowTheProfileProgressAndEndingOneAdvancesIt()
	{
		GlobalManager global = Menu();
		MissionsManager missions = global.missions;
		global.profile.MissionProgressTwo = 4;
		Func<string> load = () =>
		{
			missions.LoadMissions();
			return string.Join(",", new[] { missions.MissionOne, missions.MissionTwo, missions.MissionThree }.Select(m => m.missionId + ":" + m.missionType + m.mapId));
		};
		string first = load();
		for (int i = 1; i < 5; i++)
		{
			UnityEngine.Random.InitState(i);
			Assert.Equal(first, load());
		}
		Assert.Equal(4, missions.MissionTwo.progress);
		// Starting id 20004 makes it the current mission, and its reported progress matches the 4
		// set on MissionProgressTwo.
		missions.StartMission(20004);
		Assert.Equal(400, missions.GetCurrentMissionCashReward());
		Assert.Equal(1300, missions.GetCurrentMissionXpReward());
		Assert.Equal(4, missions.GetCurrentMissionProgress());
		// A win raises only MissionProgressTwo, from 4 to 5, and ends the active mission.
		missions.EndMission(true);
		Assert.Equal(new[] { 1, 5, 1 }, new[] { global.profile.MissionProgressOne, global.profile.MissionProgressTwo, global.profile.MissionProgressThree });
		Assert.False(missions.MissionIsActive());
		missions.StartMission(30001);
		// A loss leaves MissionProgressThree at 1. After the end, the current-mission getters
		// return 0 cash and NONE.
		missions.EndMission(false);
		Assert.Equal(1, global.profile.MissionProgressThree);
		Assert.Equal(0, missions.GetCurrentMissionCashReward());
		Assert.Equal(MissionsManager.MissionType.NONE, missions.GetCurrentMissionType());
	}

	/// <summary>
	/// Goals and player caps depend on mission type and level. A level 6 kill mission needs 4
	/// enemies and a level 10 survive mission needs 50 seconds. DM and TDM here need 20 and 25 and
	/// allow 4 players, and survive allows 2.
	/// </summary>
	[Fact]
	public void MissionGoalsAndDescriptionsDependOnTypeAndProgress()
	{
		MissionsManager.MissionData kill = new MissionsManager.MissionData(1, 6, MissionsManager.MissionType.KILL_ENEMIES, 0);
		Assert.Equal("Eliminate 4 enemies.\nMission Level: 6", kill.GetDescriptionText());
		MissionsManager.MissionData survive = new MissionsManager.MissionData(1, 10, MissionsManager.MissionType.SURVIVE, 0);
		Assert.Equal("Survive for 50 seconds.\nMission Level: 10", survive.GetDescriptionText());
		Assert.Equal(2, survive.maxPlayers);
		MissionsManager.MissionData dm = new MissionsManager.MissionData(1, 2, MissionsManager.MissionType.DEATHMATCH, 0);
		Assert.Equal(new[] { 20, 4 }, new[] { dm.todo, dm.maxPlayers });
		Assert.Equal("Win a DeathMatch game.\nMission Level: 2", dm.GetDescriptionText());
		MissionsManager.MissionData tdm = new MissionsManager.MissionData(1, 3, MissionsManager.MissionType.TEAM_DEATHMATCH, 0);
		Assert.Equal(new[] { 25, 4 }, new[] { tdm.todo, tdm.maxPlayers });
		Assert.Equal("Win a Team DeathMatch game.\nMission Level: 3", tdm.GetDescriptionText());
	}

	private PlayerProfile NewProfile()
	{
		return new GameObject("Profile").AddComponent<PlayerProfile>();
	}

	/// <summary>
	/// Thresholds are cumulative: 1000 XP to leave level 1, 3000 for level 2, 6000 for level 3.
	/// AddXp builds on the stored 900, so 999 stays at level 1 and one more point reaches 1000,
	/// level 2 and the level-up flag. SetXp(2999) stays at 2 and 3000 gives 3. int.MaxValue must
	/// stop at level 500.
	/// </summary>
	[Fact]
	public void XpRaisesTheLevelAndFlagsALevelUp()
	{
		PlayerProfile profile = NewProfile();
		Assert.Equal(new[] { 1000, 3000, 6000 }, new[] { profile.GetXpForLevel(1), profile.GetXpForLevel(2), profile.GetXpForLevel(3) });
		PlayerPrefs.SetInt("MaskedForcesPlayerXp", 900);
		profile.Level = 1;
		profile.AddXp(99);
		Assert.Equal(999, profile.Xp);
		Assert.False(profile.hasJustLeveledUp);
		profile.AddXp(1);
		Assert.Equal(2, profile.Level);
		Assert.True(profile.hasJustLeveledUp);
		profile.SetXp(2999);
		Assert.Equal(2, profile.Level);
		profile.SetXp(3000);
		Assert.Equal(3, profile.Level);
		profile.SetXp(int.MaxValue);
		Assert.Equal(500, profile.Level);
	}

	/// <summary>
	/// 501 is refused against 500. Purchases of 200 and 300 succeed and leave exactly 0. Each
	/// OnKill adds one to TotalKills.
	/// </summary>
	[Fact]
	public void CashBuysOnlyWhatItCovers()
	{
		PlayerProfile profile = NewProfile();
		profile.AddCash(500);
		Assert.False(profile.BuyItem(501));
		Assert.True(profile.BuyItem(200));
		Assert.True(profile.BuyItem(300));
		Assert.Equal(0, profile.GetCash());
		profile.OnKill();
		profile.OnKill();
		Assert.Equal(2, profile.TotalKills);
	}

	/// <summary>
	/// LoadData(true) replaces the stored name "A" with one starting "Shooter". It keeps the
	/// in-memory TotalKills of 5 over the stored 3 and fills in default XP, level, cash, gift,
	/// mission, weapon and armor values.
	/// </summary>
	[Fact]
	public void LoadGivesDefaultsAndSaveWritesOnlyChangedKeys()
	{
		PlayerPrefs.SetString("Username", "A");
		PlayerPrefs.SetInt("TotalKills", 3);
		PlayerProfile profile = NewProfile();
		profile.TotalKills = 5;
		profile.LoadData(true);
		Assert.StartsWith("Shooter", PlayerPrefs.GetString("Username"));
		Assert.Equal(5, profile.TotalKills);
		Assert.Equal(new[] { 0, 1, 0, 1, 1 }, new[] { profile.Xp, profile.Level, profile.Cash, profile.LevelGiftCollected, profile.MissionProgressOne });
		Assert.Equal(new[] { true, true, false }, profile.weapons.Take(3).Select(w => w.unlocked));
		Assert.Equal(new[] { 2, 1, 0 }, profile.weapons.Take(3).Select(w => w.equipped));
		Assert.Equal(new[] { 1, 0, 0, 0, 0, 0, 0, 1, 0, 0 }, profile.armors.Select(a => a.equipped));
		profile.Cash = 70;
		profile.weapons[3].unlocked = true;
		profile.armors[1].upgrade = 1;
		// SaveData writes only changed values. Cash and weapon 3's unlock flag get keys, while the
		// unchanged weapon 2 flag and the XP do not.
		profile.SaveData();
		Assert.Equal(new[] { true, true, false, false }, new[] { "MaskedForcesCash", "WeaponShop_Unlocked_3", "WeaponShop_Unlocked_2", "MaskedForcesPlayerXp" }.Select(PlayerPrefs.HasKey));
		// The stored cash is changed behind the profile's back. Saving again does not overwrite
		// it, because the profile's cash has not changed since the last save.
		PlayerPrefs.SetInt("MaskedForcesCash", 1);
		profile.SaveData();
		Assert.Equal(1, PlayerPrefs.GetInt("MaskedForcesCash"));
		// After the reset, a new profile reads back the stored cash of 1, weapon 3 unlocked, and
		// the armors[1] upgrade under the name Armor2.
		Engine.Reset();
		PlayerProfile next = NewProfile();
		next.LoadData(true);
		Assert.Equal(1, next.Cash);
		Assert.True(next.weapons[3].unlocked);
		Assert.Equal(1, next.GetProfileArmorByName("Armor2").upgrade);
	}

	/// <summary>
	/// Name lookups return the matching entry or null. The active armor of a class counts only
	/// items that are both upgraded and equipped. With Mask3 still equipped, the id stays 2.
	/// Unequipping Mask3 makes it 4 and names Mask5, and clearing Mask5's upgrade falls back to 2.
	/// For class 0, swapping armors[0] for an owned, equipped armors[3] gives 3 and Armor4.
	/// </summary>
	[Fact]
	public void ItemAndArmorLookupsFollowWhatIsOwnedAndEquipped()
	{
		PlayerProfile profile = NewProfile();
		Assert.Same(profile.weapons[9], profile.GetProfileWeaponByName("Sniper"));
		Assert.Null(profile.GetProfileWeaponByName("Laser"));
		Assert.Null(profile.GetProfileArmorByName("Armor9"));
		PlayerProfile.ProfileArmor mask5 = profile.GetProfileArmorByName("Mask5");
		mask5.upgrade = 1;
		mask5.equipped = 1;
		Assert.Equal(2, profile.GetActiveArmorIdByClass(1));
		profile.GetProfileArmorByName("Mask3").equipped = 0;
		Assert.Equal(4, profile.GetActiveArmorIdByClass(1));
		Assert.Equal("Mask5", profile.GetActiveArmorNameByClass(1));
		mask5.upgrade = 0;
		Assert.Equal(2, profile.GetActiveArmorIdByClass(1));
		profile.armors[0].equipped = 0;
		profile.armors[3].upgrade = 1;
		profile.armors[3].equipped = 1;
		Assert.Equal(3, profile.GetActiveArmorIdByClass(0));
		Assert.Equal("Armor4", profile.GetActiveArmorNameByClass(0));
	}
}
