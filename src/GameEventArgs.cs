using UnityEngine;

/// <summary>
/// PLAYER_HIT and PLAYER_DEAD carry the victim in obj1, its name in strParam1, the shooter's name
/// in strParam2 and the shooter's Photon player ID in nParam1 (-1 when no room player has that
/// name); PLAYER_SPAWNED carries the spawned player in obj1.
/// </summary>
public class GameEventArgs
{
	public eEventType nType;
	public int nParam1;
	public GameObject obj1;
	public string strParam1 = string.Empty;
	public string strParam2 = string.Empty;

	public GameEventArgs(eEventType type)
	{
		nType = type;
	}
}
