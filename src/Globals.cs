/*
 * Holds the game's static data tables and a scene-wide manager. GlobalDefines keeps weapon, armor
 * and mask tables that are looked up by a linear scan on name. GlobalManager is a singleton
 * reached through Instance, and gameplay code reports deaths, kills and session events to it,
 * which it mostly forwards to the assigned PlayerProfile. A login coroutine sets the login state
 * fields after a short real-time delay, and Update counts down the achievement popup timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GlobalDefines {	

	/// <summary>
	/// Each of these string arrays has five entries.
	/// </summary>
	public static string[] g_ArmorAmmo = {"ammo_01",	"ammo_02",	"ammo_03",	"ammo_04",	"ammo_05"};
	public static string[] g_ArmorBody = {"body_01",	"body_02",	"body_03",	"body_04",	"body_05"};
	public static string[] g_ArmorHand = {"hand_01",	"hand_02",	"hand_03",	"hand_04",	"hand_05"};
	public static string[] g_ArmorPants = {"pants_01",	"pants_02",	"pants_03",	"pants_04",	"pants_05"};
	public static string[] g_ArmorShoes = {"shoes_01",	"shoes_02",	"shoes_03",	"shoes_04",	"shoes_05"};
	public static string[] g_ArmorMasks = {"head_02",        "head_03",        "head_05",         "head_06",          "head_08"} ;

	/// <summary>
	/// Each weapon is built from its lookup name, then its alias, a description, a number and a
	/// WeaponStats array. That array has five entries per weapon, except Grenade, which has two.
	/// </summary>
	public static WeaponInfo[] g_weaponsData = {
		new WeaponInfo("Pistol",       "Eagle",  "description", 1,
		               new WeaponStats[]{
			new WeaponStats(30, 10, 45, 25, 0),
			new WeaponStats(35, 10, 45, 30, 1000),
			new WeaponStats(40, 10, 50, 35, 2000),
			new WeaponStats(45, 10, 50, 40, 3000),
			new WeaponStats(55, 10, 55, 45, 8000),
		}),

		new WeaponInfo("Smg",          "Smg",            "description", 1, new WeaponStats[]{
			new WeaponStats(25, 80,  20, 30, 0), 
			new WeaponStats(30, 82,  25, 40, 1000), 
			new WeaponStats(35, 84,  30, 50, 3000), 
			new WeaponStats(40, 86,  35, 60, 5000), 
			new WeaponStats(50, 87,  40, 70, 20000), 
		}),
		new WeaponInfo("Minigun",      "Minigun",        "description", (3), new WeaponStats[]{
			new WeaponStats(25, 82,  40, 50, 1000),
			new WeaponStats(30, 84,  45, 60, 2000),
			new WeaponStats(35, 86,  45, 70, 4000),
			new WeaponStats(40, 87,  50, 80, 6000),
			new WeaponStats(50, 88,  55, 90, 20000),
		}),
		new WeaponInfo("Shotgun",      "Shotgun",        "description", (5), new WeaponStats[]{
			new WeaponStats(55, 10,  10, 40, 2000),
			new WeaponStats(60, 10,  10, 50, 4000),
			new WeaponStats(65, 10,  10, 60, 6000),
			new WeaponStats(70, 10,  10, 70, 8000),
			new WeaponStats(80, 10,  10, 80, 20000),
		}),
		new WeaponInfo("Revolver",     "Revolver",       "description", (10), new WeaponStats[]{
			new WeaponStats(40, 12,  50, 30, 2000), 
			new WeaponStats(45, 12,  50, 35, 4000), 
			new WeaponStats(50, 12,  55, 40, 6000), 
			new WeaponStats(55, 12,  55, 45, 8000), 
			new WeaponStats(65, 12,  60, 50, 20000),
		}),
		new WeaponInfo("Slugger",      "Slugger",        "description", (15), new WeaponStats[]{
			new WeaponStats(45, 14,  60, 40, 3000), 
			new WeaponStats(50, 14,  60, 50, 5000), 
			new WeaponStats(55, 14,  65, 60, 7000), 
			new WeaponStats(60, 14,  65, 70, 10000), 
			new WeaponStats(70, 14,  70, 80, 24000),
		}),
		new WeaponInfo("Smg2",         "Thompson Smg",   "description", (20), new WeaponStats[]{
			new WeaponStats(35, 82,  25, 40, 5000), 
			new WeaponStats(40, 84,  30, 50, 7000), 
			new WeaponStats(45, 85,  35, 60, 9000), 
			new WeaponStats(50, 86,  40, 70, 12000), 
			new WeaponStats(60, 87,  45, 80, 30000),
		}),
		new WeaponInfo("Sniper",       "Sniper",         "description", (25), new WeaponStats[]{
			new WeaponStats(75, 5, 100, 20, 10000), 
			new WeaponStats(80, 5, 100, 20, 12000), 
			new WeaponStats(85, 6, 100, 25, 14000), 
			new WeaponStats(90, 6, 100, 25, 16000), 
			new WeaponStats(100,6, 100, 30, 40000),
		}),
		new WeaponInfo("HMG",          "HMG",            "description", (30), new WeaponStats[]{
			new WeaponStats(40, 80,  35, 60, 15000), 
			new WeaponStats(45, 82,  40, 65, 12000), 
			new WeaponStats(55, 83,  45, 70, 14000), 
			new WeaponStats(60, 84,  50, 85, 16000), 
			new WeaponStats(70, 85,  55, 90, 40000),
		}),
		new WeaponInfo("Grenade",      "Grenade",        "description", 1, new WeaponStats[]{
			new WeaponStats(100, 5,  10, 10, 10000), 
			new WeaponStats(100, 5,  10, 20, 50000),
		}),
	};
	
	/// <summary>
	/// Scans g_weaponsData in order and returns the first entry whose weaponName equals the
	/// argument by exact, case-sensitive comparison. It returns null when nothing matches, so
	/// callers must check the result.
	/// </summary>
	public static WeaponInfo GetWeaponInfo(string weaponName)
	{
		WeaponInfo info = null;
		foreach (WeaponInfo item in g_weaponsData) {
			if(item.weaponName == weaponName) {
				info = item;
				break;
			}
		}		
		return info;
	}
	
	/// <summary>
	/// Uses the same scan as GetWeaponInfo but never returns null. For example, "Smg2" gives
	/// "Thompson Smg", and a name absent from the table is returned unchanged.
	/// </summary>
	public static string GetWeaponAlias(string weaponName){
		WeaponInfo info = null;
		foreach (WeaponInfo item in g_weaponsData) {
			if(item.weaponName == weaponName) {
				info = item;
				break;
			}
		}		
		return info != null ? info.aliasWeaponName : weaponName;
	}
	
    /// <summary>
    /// Armors pass 0 as the third constructor argument and masks pass 1. GetArmorInfo searches both
    /// tables by the first argument.
    /// </summary>
    public static ArmorInfo[] g_armorsData = {
        new ArmorInfo("Armor1", "Watchdog Armor", 0, 20, 500),
        new ArmorInfo("Armor2", "Hellhound Armor", 0, 50, 20000),
        new ArmorInfo("Armor3", "Undefeated Armor", 0, 50, 15000),
        new ArmorInfo("Armor4", "Night Armor", 0, 50, 20000),
        new ArmorInfo("Armor5", "Supreme Armor", 0, 50, 15000),
    };

    public static ArmorInfo[] g_masksData = {
        new ArmorInfo("Mask1", "Death Mask",1,  0,  2000),
        new ArmorInfo("Mask2", "Cataclysm Mask", 1, 0, 1000),
        new ArmorInfo("Mask3", "Doom Squad Mask", 1, 0, 1000),
        new ArmorInfo("Mask4", "Unforgiven Mask", 1, 0, 1000),
        new ArmorInfo("Mask5", "Vanquisher Mask", 1, 0, 1000),
    };

    /// <summary>
    /// Both tables are scanned, masks after armors, and a mask match overwrites an armor match with
    /// the same name. It returns null if neither table has the name.
    /// </summary>
    public static ArmorInfo GetArmorInfo(string armorName)
    {
        ArmorInfo info = null;
        foreach (ArmorInfo item in g_armorsData)
        {
            if (item.armorName == armorName) {
                info = item;
                break;
            }
        }
        foreach (ArmorInfo item in g_masksData)
        {
            if (item.armorName == armorName) {
                info = item;
                break;
            }
        }
        return info;
    }
}

/// <summary>
/// Scene-wide hub whose instance is published in Instance. The profile field must be assigned
/// before the event methods are called, because most of them call straight into it.
/// </summary>
public class GlobalManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so when several GlobalManager objects exist, the one whose Awake ran last is
	/// the one held here.
	/// </summary>
	public static GlobalManager Instance;
	public static bool GAME_TESTING = false;
	public static int ZOMBIE_PLAYER_ID = 90488;
	
	public static bool AI_ENABLED = true;
	public static bool AUTO_AIM = true;
	public static bool TEST_BUILD = false;
	public static bool PLAYER_INVULNERABLE = false;

	public Texture2D blackTex;
	public PlayerProfile profile;
	public GameResources resources;
	public MissionsManager missions;
	public GiftManager gifts;
	
	/// <summary>
	/// These fields are written by RequestRegisterData and LogOut and are polled by other code
	/// rather than returned.
	/// </summary>
	public bool waitingForServer = false;
	public bool isLoggedIn = false;
	public bool autologinCheck = false;
	
	public GameObject MyPlayerInstance;
	
	public bool OnlineGame = true;
	public float LastAdTime = -40;
	
	public string serverRequestType = string.Empty;
	public string serverResponse = string.Empty;
	/// <summary>
	/// Counts kills since the last death. OnDeath sets it to 0 and OnKill increments it.
	/// </summary>
	private int streakKills = 0;

	/// <summary>
	/// Instance must be set here, before any Start runs, so that other objects can reach the
	/// manager during their own start-up.
	/// </summary>
	void Awake() {
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Unscaled time keeps the popup countdown running even when Time.timeScale is 0, for
		// example while paused.
		if(achievementPopupTime > 0) {
			achievementPopupTime -= Time.unscaledDeltaTime;
		} 
	}
	
	/// <summary>
	/// Ends the kill streak, so the next kill starts counting again from 1.
	/// </summary>
	public void OnDeath(){
		streakKills = 0;
		UnlockAchievement("First death");
	}
	
	public void OnKill(){
		profile.OnKill();
		streakKills++;
		// The first and second kills after a death play PLAYER_KILL. From the third kill on
		// (streakKills of 3 or more), PLAYER_BEING_ONFIRE plays instead.
		VOManager.Instance.BarkEvent(streakKills < 3 ? VOManager.eBark.PLAYER_KILL : VOManager.eBark.PLAYER_BEING_ONFIRE);
	}
	public void OnPistolKill(){
		profile.OnPistolKill();
	}
	public void OnSniperKill(){
		profile.OnSniperKill();
	}
	public void OnRPGKill(){
		profile.OnRPGKill();
	}

	public void OnJoinGame(){
		profile.OnJoinGame();
	}

	public void OnRoundEnded(){
		profile.OnRoundEnded();
	}
	
	public void ResetData(){
		profile.ResetData();
	}
	
	public void OnHostGame(){
		profile.OnHostGame();
	}
	
	public void OnNewSPGame(){
	}
	
	/// <summary>
	/// onlyPlayerPrefs is passed through unchanged to the profile.
	/// </summary>
	public void LoadData(bool onlyPlayerPrefs){
		profile.LoadData(onlyPlayerPrefs);
	}
	
	/// <summary>
	/// Always calls the profile's save with false.
	/// </summary>
	public void SaveData(){
		profile.SaveData(false);
	}
	
	/// <summary>
	/// Coroutine, so it must be started with StartCoroutine. It clears profile data first, waits
	/// 0.1 s of real time, and then in both branches leaves isLoggedIn true, serverResponse
	/// "Success" and waitingForServer false.
	/// </summary>
	public IEnumerator RequestRegisterData(string username, bool idnetLogin, bool autologin, bool register, bool online){
		// A request that is still waiting is stopped, together with every other coroutine running
		// on this component.
		if (waitingForServer) StopAllCoroutines();
		ResetData();
		waitingForServer         = true;
		serverRequestType        = "Register";
		autologinCheck           = autologin;
	
		yield return new WaitForSecondsRealtime(0.1f);
		if(idnetLogin) {
			isLoggedIn               = true;
			autologinCheck           = false;
			serverResponse           = "Success";
			waitingForServer         = false;
		}
		
		if(idnetLogin) {
			if(autologin) {
			}
		} else {
			// Only the non-idnet path stores the given username as the player name.
			profile.PlayerName = username;
			isLoggedIn = true;
			serverResponse = "Success";
			waitingForServer = false;
			autologinCheck = false;
		}
	}

	/// <summary>
	/// Does nothing when no one is logged in. Otherwise it clears the profile data and the player
	/// name.
	/// </summary>
	public void LogOut(){
		if(isLoggedIn){
			ResetData();
			isLoggedIn = false;
			profile.PlayerName = string.Empty;
		}
	}
	
    #region ACHIEVEMENTS
    /// <summary>
    /// Pairs a display name with a key string. UnlockAchievement receives the display name, for
    /// example "First death" from OnDeath.
    /// </summary>
    public class Achievement
    {
        public string name;
        public string key;
        public bool localComplete;
        public Achievement(string n, string k)
        {
            this.name = n;
            this.key = k;
        }
    }
	
	public static void UnlockAchievement(string name){
	}
	
	private static Achievement[] achievementsList = {
		new Achievement("First Blood", "ACHIEVEMENT_FIRST_BLOOD"),
		new Achievement("50 Kills", "ACHIEVEMENT_50_KILLS"),
		new Achievement("100 Kills", "ACHIEVEMENT_100_KILLS"),
		new Achievement("First death", "ACHIEVEMENT_FIRST_DEATH"),
		new Achievement("Collect gift", "ACHIEVEMENT_COLLECT_GIFT"),
		new Achievement("Complete wave", "ACHIEVEMENT_COMPLETE_WAVE"),
		new Achievement("Weapon mastery", "ACHIEVEMENT_WEAPON_MASTERY"),
		new Achievement("Victory", "ACHIEVEMENT_VICTORY"),
		new Achievement("300 Kills", "ACHIEVEMENT_300_KILLS"),
		new Achievement("600 Kills", "ACHIEVEMENT_600_KILLS"),
		new Achievement("900 Kills", "ACHIEVEMENT_900_KILLS")
	};
    private Achievement showAchievementPopup;
	/// <summary>
	/// Seconds remaining for the achievement popup. Update lowers it only while it is above 0.
	/// </summary>
	private float achievementPopupTime = 0;
	#endregion

	void OnGUI() {
	}
}
