/*
 * Static game helpers: a same-faction hit rule, a spawn point picker that tests each point against
 * the Player, Team A and Team B factions, a map from scene names to display names, and a coroutine
 * that scales an object out and back.
 */
using GalraTix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUtils
{
	public static bool CheckCanHit(string shooterFaction, string victimFaction)
	{
		// Hits are blocked only when both factions are equal, non-empty and not "Player", so two
		// "Team A" objects cannot hit each other but two "Player" objects can.
		if (shooterFaction == victimFaction && shooterFaction != "Player" && shooterFaction.Length > 0)
			return false;
		return true;
	}

	public static UnityEngine.Transform GetFreeSpawnPoint(List<Transform> spawnpoints, bool pvp = true)
	{
		List<UnityEngine.Transform> outSpawnpoints = new List<Transform>();

		// Both modes use a distance of 40 and keep a point only if it passes the check for all
		// three factions; pvp selects the CheckDistanceToList variant, and otherwise the Reversed
		// variant is used.
		if (pvp)
		{
			float MIN_DIST = 40;
			foreach ( var sp in spawnpoints )
			{
				List<GameObject> players = FactionManager.GetObjectsFromFaction("Player");
				if (!Utils.CheckDistanceToList(sp.gameObject, players, MIN_DIST))
					continue;
				
				List<GameObject> enemies = FactionManager.GetObjectsFromFaction("Team A");
				if (!Utils.CheckDistanceToList(sp.gameObject, enemies, MIN_DIST))
					continue;
				
				List<GameObject> enemies2 = FactionManager.GetObjectsFromFaction("Team B");
				if (!Utils.CheckDistanceToList(sp.gameObject, enemies2, MIN_DIST))
					continue;

				outSpawnpoints.Add(sp);
			}
		}
		else
		{
			float MIN_DIST = 40;
			foreach ( var sp in spawnpoints )
			{
				List<GameObject> players = FactionManager.GetObjectsFromFaction("Player");
				if (!Utils.CheckDistanceToListReversed(sp.gameObject, players, MIN_DIST))
					continue;
				
				List<GameObject> enemies = FactionManager.GetObjectsFromFaction("Team A");
				if (!Utils.CheckDistanceToListReversed(sp.gameObject, enemies, MIN_DIST))
					continue;
				
				List<GameObject> enemies2 = FactionManager.GetObjectsFromFaction("Team B");
				if (!Utils.CheckDistanceToListReversed(sp.gameObject, enemies2, MIN_DIST))
					continue;

				outSpawnpoints.Add(sp);
			}
		}

		// If no point passes, a random point from the whole list is returned.
		if (outSpawnpoints.Count > 0)
			return outSpawnpoints[UnityEngine.Random.Range(0, outSpawnpoints.Count)];
		else
			return spawnpoints[UnityEngine.Random.Range(0, spawnpoints.Count)];
	}

	public static string GetDisplayNameOfLevel(string levelName)
	{
		// Scene names not listed below map to an empty string.
		string ret = "";

		if (levelName == "Factory")
		{
			ret = "Factory";
		}
		else if (levelName == "Ship")
		{
			ret = "Bastion";
		}
		else if (levelName == "Snow")
		{
			ret = "Barricade";
		}
		else if (levelName == "Maze")
		{
			ret = "Blockade";
		}
		else if (levelName == "ModernCity")
		{
			ret = "City";
		}
		else if (levelName == "NightCity")
		{
			ret = "Night";
		}

		return ret;
	}

	/// <summary>
	/// Scales from startScale to endScale over half the duration, waits that half plus one frame
	/// end, then scales back, so the whole effect takes about delay plus duration.
	/// </summary>
	public static IEnumerator TweenScaleGO( GameObject obj, Vector3 startScale, Vector3 endScale, float duration, float delay = 0)
	{
		if (delay > 0 )
			yield return new WaitForSeconds( delay );
		TweenScale ts = TweenScale.Begin( obj, duration * 0.5f, endScale);
		ts.from = startScale;
		yield return new WaitForSeconds( duration * 0.5f);
		yield return new WaitForEndOfFrame();
		ts = TweenScale.Begin( obj, duration * 0.5f, startScale);
		ts.from = endScale;
	}
}
