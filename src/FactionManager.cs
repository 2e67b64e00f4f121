using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Faction name to its registered objects. An object is listed once, removing an absent one does
/// nothing, and an unknown faction gives an empty list.
/// </summary>
public static class FactionManager
{
	private static Dictionary<string, List<GameObject>> factions = new Dictionary<string, List<GameObject>>();

	public static void AddObjectToFaction(GameObject obj, string faction)
	{
		List<GameObject> list = GetObjectsFromFaction(faction);
		if (!list.Contains(obj))
			list.Add(obj);
	}

	public static void RemoveObjectFromFaction(GameObject obj, string faction)
	{
		GetObjectsFromFaction(faction).Remove(obj);
	}

	public static List<GameObject> GetObjectsFromFaction(string faction)
	{
		List<GameObject> list;
		if (!factions.TryGetValue(faction, out list))
		{
			list = new List<GameObject>();
			factions.Add(faction, list);
		}
		return list;
	}
}
