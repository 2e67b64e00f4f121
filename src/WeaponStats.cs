/*
 * Holds the damage, fire rate, accuracy, ammo and price of one upgrade level, all set by the
 * constructor.
 */
using UnityEngine;

public class WeaponStats
{
	public int damage = 1;
	public int fireRate = 1;
	public int accuracy = 1; 
	public int ammo = 1;
	public int price = 1000;
	
	public WeaponStats(int _dmg,int _fireRate,int _accuracy,int _ammo,int _price)
	{
		damage = _dmg;
		fireRate = _fireRate;
		accuracy = _accuracy;
		ammo = _ammo;
		price = _price;
	}
}
