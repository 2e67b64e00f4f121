/*
 * Holds one armor entry's name, alias, armor class, bonus hit points and price; the constructor
 * sets every field, so the 1000 price default only shows before construction.
 */
using UnityEngine;

public class ArmorInfo
{
	public string armorName = string.Empty;
	public string aliasArmorName = string.Empty;
	public int price = 1000;
	public int armorClass;
	public int bonusHp;
	
	public ArmorInfo( string _name,string _alias,int _armorClass,int _bonus,int _price)
	{
		armorName = _name;
		aliasArmorName = _alias;
		armorClass = _armorClass;
		price = _price;
		bonusHp = _bonus;
	}
}
