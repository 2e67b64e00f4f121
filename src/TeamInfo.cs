/*
 * A team's name and its spawn point transforms, as serialized data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TeamInfo
{
	public string teamName = string.Empty;
	public List<Transform> spawnPoints = new List<Transform>();
}
