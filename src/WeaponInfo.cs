/*
 * Describes a weapon with a stats entry per upgrade level, and maps an upgrade number onto that
 * array.
 */
using UnityEngine;

public class WeaponInfo
{
	public WeaponStats[] stats;
	public string weaponName = string.Empty;
	public string aliasWeaponName = string.Empty;
	public string weaponInfo = string.Empty;
	public int requiredLevel = 1;

	public WeaponInfo( string _name,string _alias,string _info, int _level, WeaponStats[] _stats)
	{
		weaponName = _name;
		aliasWeaponName = _alias;
		weaponInfo = _info;
		stats = _stats;
		requiredLevel = _level;
	}
	
	public WeaponStats GetStatsForUpgrade(int upgrade)
	{
		// Upgrades are 1-based, and anything out of range is clamped: with 3 entries, upgrade 1 or
		// 0 reads stats[0] and upgrade 5 reads stats[2].
		--upgrade;
		if (upgrade < 0) upgrade = 0;
		if (upgrade >= stats.Length) return stats[stats.Length-1];
		return stats[upgrade];
	}

	public int GetMaxUpgrade()
	{
		return stats.Length;
	}
}
