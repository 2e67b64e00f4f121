/*
 * Checks the GlobalDefines catalogue lookups for weapons and armor by internal name, and how a
 * weapon's upgrade level is clamped to the entries of its stats list.
 */
using Xunit;

public class CatalogueTests
{
	[Fact]
	public void WeaponAndArmorLookupsFindByInternalName()
	{
		Assert.Equal("Thompson Smg", GlobalDefines.GetWeaponAlias("Smg2"));
		// A name with no weapon entry comes back unchanged from GetWeaponAlias, while
		// GetWeaponInfo returns null for it.
		Assert.Equal("Laser", GlobalDefines.GetWeaponAlias("Laser"));
		Assert.Null(GlobalDefines.GetWeaponInfo("Laser"));
		Assert.Equal(25, GlobalDefines.GetWeaponInfo("Sniper").requiredLevel);
		Assert.Equal("Cataclysm Mask", GlobalDefines.GetArmorInfo("Mask2").aliasArmorName);
		Assert.Equal(50, GlobalDefines.GetArmorInfo("Armor2").bonusHp);
		// An armor name with no entry gives null instead of throwing.
		Assert.Null(GlobalDefines.GetArmorInfo("Armor9"));
	}

	[Fact]
	public void UpgradeLevelsAreClampedToTheStats()
	{
		WeaponInfo grenade = GlobalDefines.GetWeaponInfo("Grenade");
		Assert.Equal(2, grenade.GetMaxUpgrade());
		// Levels 0 and 1 both map to stats[0] and level 2 to stats[1]; level 5, past
		// GetMaxUpgrade, is clamped to the last entry.
		Assert.Same(grenade.stats[0], grenade.GetStatsForUpgrade(0));
		Assert.Same(grenade.stats[0], grenade.GetStatsForUpgrade(1));
		Assert.Same(grenade.stats[1], grenade.GetStatsForUpgrade(2));
		Assert.Same(grenade.stats[1], grenade.GetStatsForUpgrade(5));
	}
}
