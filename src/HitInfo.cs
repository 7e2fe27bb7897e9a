using System;
using UnityEngine;

/// <summary>
/// One hit: where it landed, what made it, the damage handlers of both sides, the kind of damage
/// and the bonuses and score it earns.
/// </summary>
public class HitInfo
{
	public enum DamageType
	{
		HeadShot,
		CriticalHit,
		Explosion,
		Melee,
	}

	public Vector3 hitPoint;
	public Vector3 hitNormal;
	public Collider receivingCollider;
	public Component attackingObject;
	public Weapon.AttackSource attackSource;
	public DamageHandler attackDamageHandler;
	public DamageHandler receiverDamageHandler;
	public DamageType damageType;
	public WeaponDatabase.WeaponType weaponType;
	public int ownerWeaponID;
	public int ownerTypeMask;
	public int weaponSkillIndex;
	public bool ignoreHit;
	public bool hitKill;
	public HitBonus hitBonus;
	public int scoreReward;
	public bool noXP;
	public int partScore;

	private float damage;

	public void SetDamage(float damage)
	{
		this.damage = damage;
	}

	/// <summary>The damage of this hit: the attacker's resolved damage where it has a handler,
	/// else the damage set, then scaled by the receiver's handler.</summary>
	public float GetHitDamage()
	{
		float hitDamage = damage;
		if (attackDamageHandler != null)
		{
			hitDamage = attackDamageHandler.GetResolvedDamage();
		}
		if (receiverDamageHandler != null)
		{
			hitDamage = receiverDamageHandler.ApplyReceiver(hitDamage);
		}
		return hitDamage;
	}
}
