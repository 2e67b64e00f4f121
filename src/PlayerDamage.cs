using UnityEngine;

/// <summary>
/// Hit points of a player, bot or zombie. hp is the maximum and currentHp what is left; each hit
/// sends PLAYER_HIT, and the hit that brings currentHp to 0 takes the object out of its faction
/// and also sends PLAYER_DEAD.
/// </summary>
public class PlayerDamage : MonoBehaviour
{
	public float hp = 100f;
	[System.NonSerialized]
	public float currentHp;

	void Awake()
	{
		currentHp = hp;
	}

	void Start()
	{
		// The local player's body is known once it is spawned, after its Awake.
		ShowHp();
	}

	public bool IsDead()
	{
		return currentHp <= 0f;
	}

	public void ChangeHP(float newHp)
	{
		hp = newHp;
		currentHp = newHp;
		ShowHp();
	}

	public Vector3 GetHeadBoxPosition()
	{
		return GetHitBoxPosition("Head");
	}

	public Vector3 GetBodyBoxPosition()
	{
		return GetHitBoxPosition("Body");
	}

	private Vector3 GetHitBoxPosition(string boxName)
	{
		foreach (HitBox box in GetComponentsInChildren<HitBox>())
		{
			if (box.hitBoxName == boxName)
				return box.transform.position;
		}
		return transform.position;
	}

	public void TotalDamage(float damage, string shooterName, string weaponName, string hitBoxName, Vector3 hitPos)
	{
		if (IsDead())
			return;

		currentHp -= damage;
		if (currentHp < 0f)
			currentHp = 0f;
		ShowHp();

		int shooterId = -1;
		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (player.name == shooterName)
				shooterId = player.ID;
		}

		SendDamageEvent(eEventType.PLAYER_HIT, shooterName, shooterId);
		if (IsDead())
		{
			FactionComp faction = GetComponent<FactionComp>();
			if (faction != null)
				faction.OnDeath();
			SendDamageEvent(eEventType.PLAYER_DEAD, shooterName, shooterId);
		}
	}

	private void SendDamageEvent(eEventType type, string shooterName, int shooterId)
	{
		GameEventArgs e = new GameEventArgs(type);
		e.obj1 = gameObject;
		e.strParam1 = gameObject.name;
		e.strParam2 = shooterName;
		e.nParam1 = shooterId;
		EventsManager.SendEvent(e);
	}

	private void ShowHp()
	{
		if (GlobalManager.Instance != null && GlobalManager.Instance.MyPlayerInstance == gameObject)
			NGUIGameMenu.SetPlayerHp((int)currentHp);
	}
}
