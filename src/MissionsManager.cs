/*
 * Builds three mission slots from the profile's per-slot progress counters and tracks which slot
 * is being played. LoadMissions reseeds Unity's global Random to pick each slot's type and map, so
 * the same progress always gives the same mission. This also resets the sequence for any other
 * user of UnityEngine.Random. MissionData derives the goal, player limit and rewards from
 * progress. StartMission picks a slot by id, and the getters report on it, with defaults when none
 * is active. A successful EndMission raises that slot's counter, which changes the mission at the
 * next LoadMissions.
 */
using UnityEngine;
using System;

public class MissionsManager : MonoBehaviour
{
	/// <summary>
	/// The random pick in GetRandomMissionType only yields values 1 to 4.
	/// </summary>
	public enum MissionType
	{
		NONE               = 0,
		KILL_ENEMIES       = 1,
		DEATHMATCH         = 2,
		TEAM_DEATHMATCH    = 3,
		SURVIVE            = 4,
		MAX                = 5,
		PROTECT_POINT      = 6,
	}
	
	public class MissionData
	{
		public int missionId;
		public int progress;
		public MissionType missionType;
		public int mapId;
		public int todo;
		public string requirement;
		public int maxPlayers;
		public int rewardCash;
		public int rewardXp;
		
		public MissionData(int _missionId, int _progress, MissionType _type, int _mapId)
		{
			missionId = _missionId;
			progress = _progress;
			missionType = _type;
			mapId = _mapId;
						
			// Example: progress 3 gives 350 cash and 1200 xp.
			rewardCash = 200 + _progress*50;
			rewardXp = 900 + _progress*100;
			
			
			switch(missionType)
			{
			case MissionType.KILL_ENEMIES:
				// Target and player limit cycle 2 to 5; progress 5 gives 5%4=1, so 3 kills with up
				// to 3 players.
				todo = 2 + ( _progress % 4 );
				maxPlayers = 2 + (_progress % 4);
				requirement = string.Empty;
				break;
			case MissionType.PROTECT_POINT:
				todo = 30;
				maxPlayers = 4;
				requirement = string.Empty;
				break;
				
			case MissionType.SURVIVE:
				// Example: progress 4 gives 40+1*10=50 seconds with 2 players; progress 11 gives
				// 50+2*10=70 seconds with 3 players.
				todo = (_progress > 10 ? 50 : 40) + (_progress % 3) * 10 ;
				maxPlayers = 2 + (_progress > 10 ? 1 : (_progress % 2));
				requirement = string.Empty;
				break;	
				
			case MissionType.DEATHMATCH:
				todo = 10 + ( _progress % 3 ) * 5;
				maxPlayers = 4 + (_progress %2) * 2;
				requirement = string.Empty;
				break;	
				
			case MissionType.TEAM_DEATHMATCH:
				// Target is 10 to 25 in steps of 5 and player limit 4, 6 or 8.
				todo = 10 + ( _progress % 4 ) * 5;
				maxPlayers = 4 + (_progress %3) * 2;
				requirement = string.Empty;
				break;	
			}
		}
		
		private string GetRequirementText()
		{
			return string.Empty;
		}
		
		/// <summary>
		/// Builds the localized goal line followed by the mission level; a type without a case
		/// returns an empty string.
		/// </summary>
		public string GetDescriptionText()
		{
			switch(missionType)
			{
			case MissionType.KILL_ENEMIES:
				return I2.Loc.ScriptLocalization.Get("Eliminate") + " "  + todo + " " + I2.Loc.ScriptLocalization.Get("enemies") + ".\n" + GetRequirementText() + I2.Loc.ScriptLocalization.Get("Mission Level") + ": "  + progress;
			case MissionType.PROTECT_POINT:
				return I2.Loc.ScriptLocalization.Get("Protect zone for") + " "  + todo + " " + I2.Loc.ScriptLocalization.Get("seconds") + ".\n" + GetRequirementText() + I2.Loc.ScriptLocalization.Get("Mission Level") + ": "  + progress;
			case MissionType.SURVIVE:
				return I2.Loc.ScriptLocalization.Get("Survive for") + " "  + todo  + " " + I2.Loc.ScriptLocalization.Get("seconds") + ".\n" + GetRequirementText() + I2.Loc.ScriptLocalization.Get("Mission Level") + ": "  + progress;
			case MissionType.DEATHMATCH:
				return I2.Loc.ScriptLocalization.Get("Win a DeathMatch game") + ".\n" + GetRequirementText() + I2.Loc.ScriptLocalization.Get("Mission Level") + ": "  + progress;
			case MissionType.TEAM_DEATHMATCH:
				return I2.Loc.ScriptLocalization.Get("Win a Team DeathMatch game") + ".\n" + GetRequirementText() + I2.Loc.ScriptLocalization.Get("Mission Level") + ": "  + progress;
			}
			return string.Empty;
		}
	}
	
	public MissionData MissionOne = null;
	public MissionData MissionTwo = null;
	public MissionData MissionThree = null;
	
	public MissionData CurrentMission = null;
	
	public void LoadMissions()
	{
		PlayerProfile profile = GlobalManager.Instance.profile;
		LoadMissions(profile.MissionProgressOne, profile.MissionProgressTwo, profile.MissionProgressThree);
	}
	
	public void LoadMissions(int progressOne, int progressTwo, int progressThree)
	{
		int seedOne = progressOne;
		int seedTwo = progressTwo;
		int seedThree = progressThree;
		
		// Ids are 10000, 20000 or 30000 plus progress. A progress at or above 2147483637 leaves
		// the slot null. Slots two and three add 1 and 3 to the seed, so equal progress values use
		// different seeds.
		MissionOne = (seedOne < 2147483637)?(new MissionData(10000 + seedOne, seedOne, GetRandomMissionType(seedOne), GetRandomMapId(seedOne))):null ;
		MissionTwo = (seedTwo < 2147483637)?(new MissionData(20000 + seedTwo, seedTwo, GetRandomMissionType(seedTwo + 1), GetRandomMapId(seedTwo + 1))):null ;
		MissionThree = (seedThree < 2147483637)?(new MissionData(30000 + seedThree, seedThree, GetRandomMissionType(seedThree + 3), GetRandomMapId(seedThree + 3))):null ;
		
		CurrentMission = null;
	}
	
	private MissionType GetRandomMissionType(int seed)
	{
		// The seed makes the draw repeatable. The first Range picks a branch, then an exclusive
		// upper bound gives 1..3 or 1..4, so SURVIVE can appear only in the second branch.
		UnityEngine.Random.seed = 3104 + seed * 31;
		return UnityEngine.Random.Range(0,100)<50?((MissionType)UnityEngine.Random.Range(1, 4)):((MissionType)UnityEngine.Random.Range(1, 5));
	}
	
	private int GetRandomMapId(int seed)
	{
		int mapsForMissions = 5;
		
		// Range is exclusive at the top, giving map ids 0 to 4.
		UnityEngine.Random.seed = 1301 + seed * 71;
		return UnityEngine.Random.Range(0, mapsForMissions);
	}
	
	/// <summary>
	/// Compares the id with each slot in order; an unknown id leaves no mission active. All three
	/// slots must be non-null, as set by LoadMissions.
	/// </summary>
	public void StartMission(int missionId)
	{
		CurrentMission = null;
		if(MissionOne.missionId == missionId) {
			CurrentMission = MissionOne;
		} else if(MissionTwo.missionId == missionId) {
			CurrentMission = MissionTwo;
		} else if(MissionThree.missionId == missionId) {
			CurrentMission = MissionThree;
		}
	}
	
	public bool MissionIsActive()
	{
		return CurrentMission != null;
	}
	
	public void LeaveMission()
	{
		CurrentMission = null;
	}
	
	/// <summary>
	/// Success raises the matching slot's counter in the profile. The current mission is cleared
	/// either way. Nothing here saves the profile or reloads the slots.
	/// </summary>
	public void EndMission(bool success)
	{
		if(CurrentMission != null) {
			if(success) {
				PlayerProfile profile = GlobalManager.Instance.profile;
				int missionId = CurrentMission.missionId;
				if(MissionOne.missionId == missionId) {
					profile.MissionProgressOne++;
				} else if(MissionTwo.missionId == missionId) {
					profile.MissionProgressTwo++;
				} else if(MissionThree.missionId == missionId) {
					profile.MissionProgressThree++;
				}
			}
		}
		CurrentMission = null;
	}
	
	public int GetCurrentMissionCashReward()
	{
		if(CurrentMission != null) {
			return CurrentMission.rewardCash;
		}
		return 0;
	}
	
	public int GetCurrentMissionXpReward()
	{
		if(CurrentMission != null) {
			return CurrentMission.rewardXp;
		}
		return 0;
	}
	
	public MissionType GetCurrentMissionType()
	{
		if(CurrentMission != null) {
			return CurrentMission.missionType;
		}
		return MissionType.NONE;
	}
	
	public int GetCurrentMissionTodo()
	{
		if(CurrentMission != null) {
			return CurrentMission.todo;
		}
		return 0;
	}
	
	public int GetCurrentMissionMaxPlayers()
	{
		if(CurrentMission != null) {
			return CurrentMission.maxPlayers;
		}
		return 0;
	}
	
	public int GetCurrentMissionProgress()
	{
		if(CurrentMission != null) {
			return CurrentMission.progress;
		}
		// Returns 1 when no mission is active, unlike the other getters, which return 0.
		return 1;
	}
}
