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

	public void SetSplashDamage(float damage)
	{
		throw new NotImplementedException();
	}

	public void SetTargetType(TargetMarker.TargetType targetType)
	{
		throw new NotImplementedException();
	}
}
