using System;
using UnityEngine;

/// <summary>
/// Area damage of an explosion: its radii, damage, targets and where the attack came from.
/// </summary>
public class SplashDamage : MonoBehaviour
{
	public float radius;
	public float radiusOuter;
	public bool isVehicle;
	public Weapon.OwnerType ownerType;
	public Weapon.AttackSource attackSource;
	public WeaponDatabase.WeaponType weaponSourceType;
	public int ownerWeaponID;
	public DamageHandler attackHandler;

	private float damage;
	private TargetMarker.TargetType targetType = TargetMarker.TargetType.ALL;
	private bool pending;

	public void SetSplashDamage(float damage)
	{
		this.damage = damage;
		pending = true;
	}

	public void SetTargetType(TargetMarker.TargetType targetType)
	{
		this.targetType = targetType;
	}

	/// <summary>Once set, hits every target marker of the target types in reach: full damage (the
	/// attack handler's where the thrower gave one) within radius, falling to none at radiusOuter.</summary>
	private void Update()
	{
		if (!pending)
		{
			return;
		}
		pending = false;
		float fullDamage = attackHandler != null ? attackHandler.GetResolvedDamage() : damage;
		foreach (TargetMarker marker in TargetMarkerManager.GetTargetMarkerList(targetType))
		{
			float distance = (marker.transform.position - transform.position).magnitude;
			float outer = Mathf.Max(radius, radiusOuter);
			if (distance > outer)
			{
				continue;
			}
			float scale = (distance <= radius || outer <= radius) ? 1f : 1f - (distance - radius) / (outer - radius);
			HitInfo hitInfo = new HitInfo();
			hitInfo.hitPoint = marker.transform.position;
			hitInfo.hitNormal = (marker.transform.position - transform.position).normalized;
			hitInfo.attackingObject = this;
			hitInfo.attackSource = attackSource;
			hitInfo.damageType = HitInfo.DamageType.Explosion;
			hitInfo.weaponType = weaponSourceType;
			hitInfo.ownerWeaponID = ownerWeaponID;
			hitInfo.SetDamage(fullDamage * scale);
			CharController character = marker.GetComponent<CharController>();
			if (character != null)
			{
				hitInfo.receiverDamageHandler = character.damageHandlerRef;
			}
			marker.gameObject.SendMessage("Hit", hitInfo, SendMessageOptions.DontRequireReceiver);
		}
	}
}
