/*
 * Forwards hit data to an attached PlayerDamage, scaling ordinary hits by this box's maxDamage and
 * passing explosion damage through unscaled; with no PlayerDamage set, hits are ignored.
 */
using UnityEngine;

public class HitBox : MonoBehaviour {
	
	public float maxDamage;
	
	public PlayerDamage playerDamage;
	public string hitBoxName;
	

	public class HitBoxDamage {
	public float damage;
	public string shooterName;
		public string shooterFaction;
	public string weaponName;
	public string hitBoxName;
	public Vector3 hitPos;
	}

	
	void ApplyDamage (HitBox.HitBoxDamage dmg) {
		if (playerDamage != null) {
			// Scaled by maxDamage times 0.1, so damage 50 with maxDamage 2 sends 10.
			playerDamage.TotalDamage(dmg.damage * maxDamage * 0.1f, dmg.shooterName, dmg.weaponName, dmg.hitBoxName, dmg.hitPos);
		}
	}


    //Used for explosion damage
	void ApplyExplosionDamage(HitBox.HitBoxDamage dmg) {
		if (playerDamage != null) {
			// Passes dmg.damage unchanged, so maxDamage has no effect here.
			playerDamage.TotalDamage(dmg.damage, dmg.shooterName, dmg.weaponName, dmg.hitBoxName, dmg.hitPos);
		}
	}
}
