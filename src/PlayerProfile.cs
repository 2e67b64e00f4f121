/*
 * Keeps the local player's profile: name, kills, XP and level, cash, gift markers, mission
 * progress, and the unlock, equip and upgrade state of each weapon and armor piece. LoadData fills
 * the live fields from PlayerPrefs and copies each one into a matching underscore snapshot.
 * SaveData later writes only the keys whose live value differs from its snapshot, then updates
 * that snapshot. Kill callbacks bump counters and unlock achievements at thresholds, and XP
 * changes recompute Level through a closed-form inverse of the cumulative XP curve. Private
 * helpers pack upgrade levels into base-6 and base-3 numbers and unpack them, only ever raising
 * local upgrades.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;


public class PlayerProfile : MonoBehaviour
{

    #region [ CLASS - PROFILE WEAPON ]

    /// <summary>
    /// Holds one weapon's profile state. The weapons and _weapons arrays each build their own
    /// instances, so changing a live entry never alters its snapshot.
    /// </summary>
    public class ProfileWeapon
    {
        public string weaponName = string.Empty;
        public bool unlocked = false;
        public int equipped = 0;
        public int upgrade = 0;

        public ProfileWeapon(string _name, bool _unlocked, int _equipped, int _upgrade)
        {
            weaponName = _name;
            unlocked = _unlocked;
            equipped = _equipped;
            upgrade = _upgrade;
        }
    }
    #endregion

    #region [ CLASS - PROFILE ARMOR ]

    /// <summary>
    /// Holds one armor or mask entry. In the tables below, armorClass is 0 for the armors and 1 for
    /// the masks, and armorId is the entry's position within its class.
    /// </summary>
    public class ProfileArmor
    {
        public string armorName = string.Empty;
        public int equipped = 0;
        public int upgrade = 0;

        public int armorClass = 0;
        public int armorId = 0;

        public ProfileArmor(string _name, int _equipped, int _upgrade, int _armorClass, int _armorId)
        {
            armorName = _name;
            equipped = _equipped;
            upgrade = _upgrade;

            armorClass = _armorClass;
            armorId = _armorId;
        }


    }
    #endregion

    public class StatisticsData
    {
        public int Xp = -1;
        public int TotalKills = 0;
        public int Cash = 0;
        public int MissionProgressOne = 1;
        public int MissionProgressTwo = 1;
        public int MissionProgressThree = 1;
        public int WeaponHash = 0;
        public int ArmorHash = 0;
        public int IdNetGiftCollected = -1;
        public int CodeGiftCollected = -1;
    }

    /// <summary>
    /// Set to true by LoadData only when it is called with onlyPlayerPrefs false.
    /// </summary>
    public bool statisticsLoaded = false;
    /// <summary>
    /// Set to true by AddXp when Level rises; nothing in this class sets it back to false.
    /// </summary>
    public bool hasJustLeveledUp = false;

    #region Player statistics declaration

        public string PlayerName;
        public int TotalKills;

        private int PistolKills;
        private int SniperKills;
        private int RPGKills;

        /// <summary>
        /// -1 is a sentinel: GetXp, AddXp and GetLevel reload Xp from PlayerPrefs while it is
        /// negative.
        /// </summary>
        public int Xp = -1;
        public int Level = -1;
        public int LevelGiftCollected = -1;
        public int DailyGiftDayOfYear = -1;
        public int IdNetGiftCollected = -1;
        public int CodeGiftCollected = -1;
        public int Cash;

        public int MissionProgressOne = 1;
        public int MissionProgressTwo = 1;
        public int MissionProgressThree = 1;

        // these "_" ones holds the previously saved values - used to save data to playerprefs only if necessary.
        public int _TotalKills;
        public int _Xp = -1;
        public int _LevelGiftCollected = -1;
        public int _DailyGiftDayOfYear = -1;
        public int _IdNetGiftCollected = -1;
        public int _CodeGiftCollected = -1;
        public int _Cash;
        public int _MissionProgressOne = 1;
        public int _MissionProgressTwo = 1;
        public int _MissionProgressThree = 1;


        /// <summary>
        /// Index i of this array is the suffix of the WeaponShop_* pref keys, so reordering or
        /// inserting entries moves saved data onto other weapons. _weapons must keep the same
        /// length and order, because LoadData and SaveData index both arrays with the same i.
        /// </summary>
        public ProfileWeapon[] weapons = new ProfileWeapon[]
		{
			//Weapon name, unlocked, equipped, upgrade
			new ProfileWeapon("Pistol", true, 2, 1),
			new ProfileWeapon("Smg", true, 1, 1),
			new ProfileWeapon("Minigun", false, 0, 0),
			new ProfileWeapon("Shotgun", false, 0, 0),
			new ProfileWeapon("PDR", false, 0, 0),
			new ProfileWeapon("Pulser", false, 0, 0),
			new ProfileWeapon("Revolver", false, 0, 0),
			new ProfileWeapon("Slugger", false, 0, 0),
			new ProfileWeapon("Smg2", false, 0, 0),
			new ProfileWeapon("Sniper", false, 0, 0),
			new ProfileWeapon("HMG", false, 0, 0),
			new ProfileWeapon("Grenade", false, 0, 0)
            
		};
		public ProfileWeapon[] _weapons = new ProfileWeapon[]
		{
			//Weapon name, unlocked, equipped, upgrade
			new ProfileWeapon("Pistol", true, 2, 1),
			new ProfileWeapon("Smg", true, 1, 1),
			new ProfileWeapon("Minigun", false, 0, 0),
			new ProfileWeapon("Shotgun", false, 0, 0),
			new ProfileWeapon("PDR", false, 0, 0),
			new ProfileWeapon("Pulser", false, 0, 0),
			new ProfileWeapon("Revolver", false, 0, 0),
			new ProfileWeapon("Slugger", false, 0, 0),
			new ProfileWeapon("Smg2", false, 0, 0),
			new ProfileWeapon("Sniper", false, 0, 0),
			new ProfileWeapon("HMG", false, 0, 0),
			new ProfileWeapon("Grenade", false, 0, 0)
		};

		/// <summary>
		/// Uses the same index-keyed scheme as weapons, with ArmorShop_* keys. The GetActiveArmor*
		/// methods return the first matching entry in this order, and their fallbacks are Armor1
		/// (id 0) and Mask3 (id 2).
		/// </summary>
		public ProfileArmor[] armors = new ProfileArmor[]
		{
			//Armor name, equipped, upgrade, class, id
			// ARMORS
			new ProfileArmor("Armor1", 1, 1, 0, 0),
			new ProfileArmor("Armor2", 0, 0, 0, 1),
			new ProfileArmor("Armor3", 0, 0, 0, 2),
			new ProfileArmor("Armor4", 0, 0, 0, 3),
			new ProfileArmor("Armor5", 0, 0, 0, 4),
			// MASKS
			new ProfileArmor("Mask1", 0, 0, 1, 0), 
			new ProfileArmor("Mask2", 0, 0, 1, 1), 
			new ProfileArmor("Mask3", 1, 1, 1, 2), 
			new ProfileArmor("Mask4", 0, 0, 1, 3), 
			new ProfileArmor("Mask5", 0, 0, 1, 4)
		};

		public ProfileArmor[] _armors = new ProfileArmor[]
		{
			//Armor name, equipped, upgrade, class, id
			// ARMORS
			new ProfileArmor("Armor1", 1, 1, 0, 0),
			new ProfileArmor("Armor2", 0, 0, 0, 1),
			new ProfileArmor("Armor3", 0, 0, 0, 2),
			new ProfileArmor("Armor4", 0, 0, 0, 3),
			new ProfileArmor("Armor5", 0, 0, 0, 4),
			// MASKS
			new ProfileArmor("Mask1", 0, 0, 1, 0), 
			new ProfileArmor("Mask2", 0, 0, 1, 1), 
			new ProfileArmor("Mask3", 1, 1, 1, 2), 
			new ProfileArmor("Mask4", 0, 0, 1, 3), 
			new ProfileArmor("Mask5", 0, 0, 1, 4)
		};

    #endregion

    #region Start, Update etc.

        /// <summary>
        /// DelayStart is invoked by its name string, so renaming that method would silently stop
        /// the call.
        /// </summary>
        void Start()
        {
            // delaying
            Invoke("DelayStart", 0.1f); // helps "taking global hud component out of prefab and into the scene" as a solution 
        }

        /// <summary>
        /// Called after a short delay after Start. Better for initializing 
        /// </summary>
        void DelayStart()
        {
        }
    #endregion

    #region Profile Score Handling
        /// <summary>
        /// Achievements fire on exact equality, so each one unlocks on the kill that reaches its
        /// count.
        /// </summary>
        public void OnKill()
        {
            TotalKills++;

            if (TotalKills == 1)
                GlobalManager.UnlockAchievement("First Blood");
            if (TotalKills == 50)
                GlobalManager.UnlockAchievement("50 Kills");
            if (TotalKills == 100)
                GlobalManager.UnlockAchievement("100 Kills");
            if (TotalKills == 300)
                GlobalManager.UnlockAchievement("300 Kills");
            if (TotalKills == 600)
                GlobalManager.UnlockAchievement("600 Kills");
            if (TotalKills == 900)
                GlobalManager.UnlockAchievement("900 Kills");
        }

        /// <summary>
        /// PistolKills, SniperKills and RPGKills are never saved and are zeroed by OnJoinGame and
        /// OnRoundEnded. These achievements therefore need the count within one game or round, e.g.
        /// five pistol kills in the same round.
        /// </summary>
        public void OnPistolKill()
        {
            PistolKills++;

            if (PistolKills == 5)
                GlobalManager.UnlockAchievement("Classic shooter");
        }
        public void OnSniperKill()
        {
            SniperKills++;

            if (SniperKills == 4)
                GlobalManager.UnlockAchievement("Hitman");
        }
        public void OnRPGKill()
        {
            RPGKills++;

            if (RPGKills == 6)
                GlobalManager.UnlockAchievement("Bombastic");
        }

        public void OnJoinGame()
        {
            PistolKills = 0;
            SniperKills = 0;
            RPGKills = 0;
        }
        public void OnRoundEnded()
        {
            PistolKills = 0;
            SniperKills = 0;
            RPGKills = 0;
        }
    #endregion

        #region Player Profile Data Saving

        /// <summary>
        /// Resets the player's data back to the default.
        /// </summary>
        public void ResetData()
        {
            // Only the live fields change here; the underscore snapshots keep the last loaded or
            // saved values, so the next SaveData writes every reset value that differs from them.
            TotalKills = 0;
            PistolKills = 0;
            SniperKills = 0;
            RPGKills = 0;
            Xp = 0;
            Level = 1;
            // LevelGiftCollected resets to 1, the same default LoadData uses, not to -1 like the
            // other gift markers.
            LevelGiftCollected = 1;
            DailyGiftDayOfYear = -1;
            IdNetGiftCollected = -1;
            CodeGiftCollected = -1;
            Cash = 0;

            MissionProgressOne = 1;
            MissionProgressTwo = 1;
            MissionProgressThree = 1;

            // sets default equipped and upgrades
            for (int i = 0; i < weapons.Length; i++)
            {
                bool first = i <= 1; // The Pistol and SMG are available by default.
                weapons[i].unlocked = first;
                weapons[i].equipped = i == 0 ? 2 : (i == 1 ? 1 : 0);    // Pistol is at standard and SMG is equipped per default.
                // Gives upgrade 1 to the two unlocked weapons and 0 to the rest, the same defaults
                // LoadData applies to missing keys.
                weapons[i].upgrade = weapons[i].unlocked ? 1 : 0;
            }

            // Defaults are chosen by name, so renaming Armor1 or Mask3 in the armors table would
            // leave no armor or mask equipped after a reset.
            for (int i = 0; i < armors.Length; i++)
            {
                // Armor1 is At standard, as well as Mask3.
                if (armors[i].armorName == "Armor1" || armors[i].armorName == "Mask3")
                {
                    armors[i].equipped = 1;
                    armors[i].upgrade = 1;
                }
                else
                {
                    armors[i].equipped = 0;
                    armors[i].upgrade = 0;
                }
            }
        }
        #endregion

        #region [ PREFS - LOAD ]

			public void OnHostGame()
		{
		}



		/// <summary>
		/// With onlyPlayerPrefs true, only the fields are refreshed. With false, it also marks
		/// statistics as loaded, posts a deferred STATISTICS_LOADED event and re-grants kill
		/// achievements.
		/// </summary>
		public void LoadData(bool onlyPlayerPrefs)
		{
			PlayerName = PlayerPrefs.GetString("Username", string.Empty);
			// A name shorter than two characters, including a missing key, is replaced by Shooter
			// plus a number from 1111 to 9998 and stored at once. The int overload of Random.Range
			// excludes its maximum.
			if (PlayerName.Length < 2)
			{
				PlayerName = "Shooter" + UnityEngine.Random.Range(1111, 9999).ToString();
				PlayerPrefs.SetString("Username", PlayerName);
			}

			// Mathf.Max keeps the larger of the in-memory and stored totals, so loading never
			// lowers kills counted before the call. Mission progress below follows the same rule,
			// while Xp and Cash are overwritten.
			TotalKills = Mathf.Max(TotalKills, PlayerPrefs.GetInt("TotalKills", 0));
			_TotalKills = TotalKills;

			Xp = PlayerPrefs.GetInt("MaskedForcesPlayerXp", 0);
			_Xp = Xp;
			// Level must come after Xp is loaded, because GetLevel reads Xp; with Xp already
			// non-negative, GetLevel does not read PlayerPrefs again.
			Level = GetLevel();

			LevelGiftCollected = PlayerPrefs.GetInt("LevelGiftCollected", 1);
			_LevelGiftCollected = LevelGiftCollected;

			DailyGiftDayOfYear = PlayerPrefs.GetInt("DailyGiftDayOfYear", -1);
			_DailyGiftDayOfYear = DailyGiftDayOfYear;

			IdNetGiftCollected = PlayerPrefs.GetInt("IdNetGiftCollected", -1);
			_IdNetGiftCollected = IdNetGiftCollected;

			CodeGiftCollected = PlayerPrefs.GetInt("CodeGiftCollected", -1);
			_CodeGiftCollected = CodeGiftCollected;

			// GetInt without a default returns 0 for a missing key.
			Cash = PlayerPrefs.GetInt("MaskedForcesCash");
			_Cash = Cash;

			MissionProgressOne = Mathf.Max(MissionProgressOne, PlayerPrefs.GetInt("MissionProgressOne", 1));
			_MissionProgressOne = MissionProgressOne;
			MissionProgressTwo = Mathf.Max(MissionProgressTwo, PlayerPrefs.GetInt("MissionProgressTwo", 1));
			_MissionProgressTwo = MissionProgressTwo;
			MissionProgressThree = Mathf.Max(MissionProgressThree, PlayerPrefs.GetInt("MissionProgressThree", 1));
			_MissionProgressThree = MissionProgressThree;

			// Defaults match ResetData, so a fresh install loads the same state a reset produces.
			// The upgrade default depends on the unlocked value just read, so an unlocked weapon
			// with no upgrade key gets 1.
			for (int i = 0; i < weapons.Length; i++)
			{
				bool first = i <= 1; // The Pistol and SMG are available by default.
				// Any stored value above 0 counts as unlocked.
				weapons[i].unlocked = PlayerPrefs.GetInt("WeaponShop_Unlocked_" + i, first ? 1 : 0) > 0;
				_weapons[i].unlocked = weapons[i].unlocked;
				weapons[i].equipped = PlayerPrefs.GetInt("WeaponShop_Equipped_" + i, i == 0 ? 2 : (i == 1 ? 1 : 0));
				_weapons[i].equipped = weapons[i].equipped;
				weapons[i].upgrade = PlayerPrefs.GetInt("WeaponShop_Upgrade_" + i, weapons[i].unlocked ? 1 : 0);
				_weapons[i].upgrade = weapons[i].upgrade;
			}

			for (int i = 0; i < armors.Length; i++)
			{
				bool first = armors[i].armorName == "Armor1" || armors[i].armorName == "Mask3";
				armors[i].upgrade = PlayerPrefs.GetInt("ArmorShop_Upgrade_" + i, first ? 1 : 0);
				_armors[i].upgrade = armors[i].upgrade;
				armors[i].equipped = PlayerPrefs.GetInt("ArmorShop_Equipped_" + i, first ? 1 : 0);
				_armors[i].equipped = armors[i].equipped;
			}

			if (!onlyPlayerPrefs)
			{
				statisticsLoaded = true;

				GameEventArgs ev = new GameEventArgs(eEventType.STATISTICS_LOADED);
				EventsManager.SendEventDeferred(ev);

				// Uses >= rather than the == of OnKill, so totals loaded from storage grant every
				// threshold already passed.
				if (TotalKills >= 1)
					GlobalManager.UnlockAchievement("First Blood");

				if (TotalKills >= 50)
					GlobalManager.UnlockAchievement("50 Kills");
				if (TotalKills >= 100)
					GlobalManager.UnlockAchievement("100 Kills");
				if (TotalKills >= 300)
					GlobalManager.UnlockAchievement("300 Kills");
				if (TotalKills >= 600)
					GlobalManager.UnlockAchievement("600 Kills");
				if (TotalKills >= 900)
					GlobalManager.UnlockAchievement("900 Kills");
			}
		}

    #endregion

        #region [ PREFS - SAVE ]

        /// <summary>
        /// Saves the changed player data to the local PlayerPrefs.
        /// </summary>
        public void SaveData(bool onlyPrefs = false)
        {
            bool killsChanged = false;
            bool xpChanged = false;
            bool cashChanged = false;

            bool weaponChanged = false;
            bool armorChanged = false;

            // The name is written on every call; every other field is written only when it differs
            // from its snapshot.
            PlayerPrefs.SetString("Username", PlayerName);

            // Each block updates its snapshot before writing, so a second SaveData with no changes
            // in between sets no key except Username.
            if (_TotalKills != TotalKills)
            {
                _TotalKills = TotalKills;
                PlayerPrefs.SetInt("TotalKills", TotalKills);
                killsChanged = true;
            }

            if (_Xp != Xp)
            {
                _Xp = Xp;
                PlayerPrefs.SetInt("MaskedForcesPlayerXp", Xp);
                xpChanged = true;
            }

            if (_LevelGiftCollected != LevelGiftCollected)
            {
                _LevelGiftCollected = LevelGiftCollected;
                PlayerPrefs.SetInt("LevelGiftCollected", LevelGiftCollected);
            }

            if (_DailyGiftDayOfYear != DailyGiftDayOfYear)
            {
                _DailyGiftDayOfYear = DailyGiftDayOfYear;
                PlayerPrefs.SetInt("DailyGiftDayOfYear", DailyGiftDayOfYear);
            }

            if (_IdNetGiftCollected != IdNetGiftCollected)
            {
                _IdNetGiftCollected = IdNetGiftCollected;
                PlayerPrefs.SetInt("IdNetGiftCollected", IdNetGiftCollected);
            }

            if (_CodeGiftCollected != CodeGiftCollected)
            {
                _CodeGiftCollected = CodeGiftCollected;
                PlayerPrefs.SetInt("CodeGiftCollected", CodeGiftCollected);
            }

            if (_Cash != Cash)
            {
                _Cash = Cash;
                PlayerPrefs.SetInt("MaskedForcesCash", Cash);
                cashChanged = true;
            }

            if (_MissionProgressOne != MissionProgressOne)
            {
                _MissionProgressOne = MissionProgressOne;
                PlayerPrefs.SetInt("MissionProgressOne", MissionProgressOne);
            }
            if (_MissionProgressTwo != MissionProgressTwo)
            {
                _MissionProgressTwo = MissionProgressTwo;
                PlayerPrefs.SetInt("MissionProgressTwo", MissionProgressTwo);
            }
            if (_MissionProgressThree != MissionProgressThree)
            {
                _MissionProgressThree = MissionProgressThree;
                PlayerPrefs.SetInt("MissionProgressThree", MissionProgressThree);
            }

            // Weapon and armor keys are stored per index and per field, so only the fields that
            // changed are rewritten.
            for (int i = 0; i < weapons.Length; i++)
            {
                if (_weapons[i].unlocked != weapons[i].unlocked)
                {
                    _weapons[i].unlocked = weapons[i].unlocked;
                    PlayerPrefs.SetInt("WeaponShop_Unlocked_" + i, weapons[i].unlocked ? 1 : 0);
                }
                if (_weapons[i].equipped != weapons[i].equipped)
                {
                    _weapons[i].equipped = weapons[i].equipped;
                    PlayerPrefs.SetInt("WeaponShop_Equipped_" + i, weapons[i].equipped);
                }
                if (_weapons[i].upgrade != weapons[i].upgrade)
                {
                    _weapons[i].upgrade = weapons[i].upgrade;
                    PlayerPrefs.SetInt("WeaponShop_Upgrade_" + i, weapons[i].upgrade);
                    weaponChanged = true;
                }
            }

            for (int i = 0; i < armors.Length; i++)
            {
                if (_armors[i].equipped != armors[i].equipped)
                {
                    _armors[i].equipped = armors[i].equipped;
                    PlayerPrefs.SetInt("ArmorShop_Equipped_" + i, armors[i].equipped);
                }
                if (_armors[i].upgrade != armors[i].upgrade)
                {
                    _armors[i].upgrade = armors[i].upgrade;
                    PlayerPrefs.SetInt("ArmorShop_Upgrade_" + i, armors[i].upgrade);
                    armorChanged = true;
                }
            }

            // updating local playerprefs if any of data has changed
            PlayerPrefs.Save();

            if (onlyPrefs)
                return;

        }

        #endregion

    #region Xp Handling
        /// <summary>
        /// While Xp is still the -1 sentinel, loads it from PlayerPrefs and recomputes Level before
        /// returning.
        /// </summary>
        public int GetXp()
        {
            if (Xp < 0)
            {
                Xp = PlayerPrefs.GetInt("MaskedForcesPlayerXp", 0);
                Level = GetLevel();
            }
            return Xp;
        }

        /// <summary>
        /// Sets Xp directly and recomputes Level; unlike AddXp, it never sets hasJustLeveledUp.
        /// </summary>
        public void SetXp(int _xp)
        {
            Xp = _xp;
            Level = GetLevel();
        }

        /// <summary>
        /// Compares Level before the addition with the recomputed one. For example, Level 1 at 900
        /// XP plus 200 gives 1100 XP, which is level 2, so hasJustLeveledUp is set.
        /// </summary>
        public void AddXp(int _xp)
        {
            if (Xp < 0)
                Xp = PlayerPrefs.GetInt("MaskedForcesPlayerXp", 0);

            int prevLevel = Level;

            Xp += _xp;
            Level = GetLevel();

            // level up?
            if (prevLevel < Level)
                hasJustLeveledUp = true;
        }

        /// <summary>
        /// Returns the total XP at which level _level + 1 begins, equal to 500·L·(L+1): L=1 gives
        /// 1000, L=2 gives 3000 and L=3 gives 6000.
        /// </summary>
        public int GetXpForLevel(int _level)
        {
            return Mathf.FloorToInt((2000f + (_level - 1) * 1000f) * _level / 2f);
        }

        public int GetLevel()
        {
            if (Xp < 0)
                Xp = PlayerPrefs.GetInt("MaskedForcesPlayerXp", 0);

            // Solves 500·a·(a+1) = Xp for a, the inverse of GetXpForLevel, and floors it to count
            // the thresholds passed. Xp 2999 gives a ≈ 1.9996 and level 2; Xp 3000 gives a = 2 and
            // level 3.
            float a = (-1000f + Mathf.Sqrt(1000000 + 8000f * Xp)) / 2000f;
            int result = 1 + Mathf.FloorToInt(a);
            // Levels are capped at 500 whatever the Xp.
            result = Mathf.Min(result, 500);

            return result;
        }

        /// <summary>
        /// Applies the same formula as GetLevel to any amount, without reading or changing Xp or
        /// Level.
        /// </summary>
        public int GetLevelForXp(int _xp)
        {
            float a = (-1000f + Mathf.Sqrt(1000000 + 8000f * _xp)) / 2000f;
            return Mathf.Min(1 + Mathf.FloorToInt(a), 500);
        }
    #endregion

    #region Money Handling

        public int GetCash()
        {
            return Cash;
        }

        public void AddCash(int _cash)
        {
            Cash += _cash;
        }

        /// <summary>
        /// A price equal to Cash is accepted and leaves 0; on refusal, Cash is unchanged. The new
        /// amount only reaches PlayerPrefs on the next SaveData.
        /// </summary>
        public bool BuyItem(int price)
        {
            if (Cash >= price)
            {
                Cash -= price;
                return true;
            }
            return false;
        }
    #endregion

    #region Player Item Profile Setup and Checks

        /// <summary>
        /// Searches linearly for an exact, case-sensitive name and returns the first match, or null
        /// when none matches.
        /// </summary>
        public ProfileWeapon GetProfileWeaponByName(string weaponName)
        {
            foreach (ProfileWeapon w in weapons)
            {
                if (w.weaponName == weaponName)
                    return w;
            }
            return null;
        }

        public ProfileArmor GetProfileArmorByName(string armorName)
        {
            foreach (ProfileArmor a in armors)
            {
                if (a.armorName == armorName)
                    return a;
            }
            return null;
        }

        /// <summary>
        /// Returns armorId taking into account player's profile. returns default if no armor is found.
        /// </summary>
        public int GetActiveArmorIdByClass(int _class)
        {
            // Returns the first entry in array order that is both upgraded and equipped in the
            // class. With only Armor1 and Mask3 upgraded and equipped, class 0 gives 0 and class 1
            // gives 2, the same values as the fallbacks.
            for (int i = 0; i < armors.Length; i++)
            {
                if (armors[i].upgrade > 0 && armors[i].equipped > 0 && armors[i].armorClass == _class)
                    return armors[i].armorId;
            }

            return _class == 0 ? 0 : 2;
        }

        /// <summary>
        /// Returns armorName taking into account player's profile. returns default if no armor is found.
        /// </summary>
        public string GetActiveArmorNameByClass(int _class)
        {
            // Uses the same selection and fallbacks as GetActiveArmorIdByClass, so for the same
            // profile the id and the name describe the same entry.
            for (int i = 0; i < armors.Length; i++)
            {
                if (armors[i].upgrade > 0 && armors[i].equipped > 0 && armors[i].armorClass == _class)
                    return armors[i].armorName;
            }

            return _class == 0 ? "Armor1" : "Mask3";
        }
    #endregion

        #region Statistics Packaging

        /// <summary>
        /// Packs all weapon upgrades into one number that UnpackWeapHash reads back; e.g. Pistol 1,
        /// Smg 1 and the rest 0 give 1 + 6 = 7.
        /// </summary>
        private long GetWeapHash()
        {
            long toReturn = 0;
            int MAX_WEAPON_LEVELS = 6;

            for (int i = 0; i < weapons.Length; i++)
            {
                int toAdd = weapons[i].upgrade;

                if (toAdd > MAX_WEAPON_LEVELS - 1)
                    toAdd = MAX_WEAPON_LEVELS - 1;

                // Each upgrade becomes one base-6 digit, with weapon i at place 6^i. Upgrades
                // above 5 are clamped so one weapon cannot spill into the next digit. Twelve
                // weapons at level 5 give 6^12 - 1, which is larger than int.MaxValue, so the
                // hash is a long.
                toReturn += (long)Mathf.Pow(MAX_WEAPON_LEVELS, i) * toAdd;
            }

            return toReturn;
        }

        /// <summary>
        /// Unpacks weapon level hash information and adjusts the weapons accordingly.
        /// </summary>
        private void UnpackWeapHash(long weapHash)
        {
            int MAX_WEAPON_LEVELS = 6;

            int i = 0;
            // Reads base-6 digits from the lowest, weapon 0 first, and only raises an upgrade,
            // never lowering local progress: 13 gives 1 for weapon 0 and 2 for weapon 1. The loop
            // ends once the remainder is 0, so weapons past the highest non-zero digit are not
            // visited.
            while (weapHash > 0)
            {
                int toSet = (int)(weapHash % MAX_WEAPON_LEVELS);
                weapons[i].upgrade = Mathf.Max(weapons[i].upgrade, toSet);
                weapHash = weapHash / MAX_WEAPON_LEVELS;
                i++;
            }
        }

        /// <summary>
        /// Packs armor upgrades as base-3 digits, with armor i at place 3^i; Armor1 (index 0) and
        /// Mask3 (index 7) at upgrade 1 give 1 + 2187 = 2188.
        /// </summary>
        private int GetArmorHash()
        {
            int toReturn = 0;

            int MAX_ARMOR_LEVELS = 3;

            for (int i = 0; i < armors.Length; i++)
            {
                toReturn += (int)Mathf.Pow(MAX_ARMOR_LEVELS, i) * armors[i].upgrade;
            }

            return toReturn;
        }

        /// <summary>
        /// Unpacks armor level hash information and adjusts the armors accordingly.
        /// </summary>
        private void UnpackArmorHash(int armorHash)
        {
            int MAX_ARMOR_LEVELS = 3;

            int i = 0;
            // Reverses GetArmorHash digit by digit with the same max-only rule as UnpackWeapHash,
            // so each unpacked value is 0 to 2 and can only raise the current upgrade.
            while (armorHash > 0)
            {
                int toSet = armorHash % MAX_ARMOR_LEVELS;
                armors[i].upgrade = Mathf.Max(armors[i].upgrade, toSet);
                armorHash = armorHash / MAX_ARMOR_LEVELS;
                i++;
            }
        }
        #endregion

}
