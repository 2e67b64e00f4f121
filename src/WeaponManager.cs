using UnityEngine;

/// <summary>
/// Holds the player's current weapon; an empty name takes the weapon of the game's weapon mode.
/// </summary>
public class WeaponManager : MonoBehaviour
{
	[System.NonSerialized]
	public string currentWeapon = string.Empty;

	public void SetPlayerWeapon(string weaponName)
	{
		currentWeapon = weaponName.Length > 0 ? weaponName : GameManager.GetWeaponFromWeaponMode();
	}
}
