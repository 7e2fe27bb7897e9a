/*
 * Chooses which projectile prefab a weapon spawns from the shooter's owner type and the ammo type,
 * and which muzzle flash it shows. ProjectileSet first picks one of four TypedProjectileGroup sets
 * by owner. That group then maps the ammo type to one of its prefab slots, falling back to the
 * normal projectile slot.
 */
using UnityEngine;
using System;


//----------------------------------------------------------------------------------------------
[Serializable]
public sealed class TypedProjectileGroup
{
	// Types of projectile - ONLY USED FOR ENEMIES
	public GameObject normalProjectile;
	public GameObject dumDumProjectile;
	public GameObject armorPiercingProjectile;
	public GameObject explosiveProjectile;	//Covers: Explosive, FragGrenade, LaunchedGrenade, Mine, etc
	public GameObject tracerProjectile;
	public GameObject incendiaryProjectile;
	public GameObject hydroShockProjectile;
	public GameObject DUProjectile;
	public GameObject AbilityWeaponProjectile;

	public GameObject GetProjectilePrefab(WeaponDatabase.AmmoType projectileType)
	{
		GameObject result=null;

		// The explosive-style ammo types (grenades, mines, RPG, TNT, Molotov and the like) all
		// share the single explosiveProjectile slot.
		switch (projectileType)
		{
		case WeaponDatabase.AmmoType.Normal:
			result = this.normalProjectile;
			break;
		case WeaponDatabase.AmmoType.DumDum:
			result = this.dumDumProjectile;
			break;
		case WeaponDatabase.AmmoType.ArmourPiercing:
			result = this.armorPiercingProjectile;
			break;
		case WeaponDatabase.AmmoType.Tracer:
			result = this.tracerProjectile;
			break;
		case WeaponDatabase.AmmoType.Incendiary:
			result = this.incendiaryProjectile;
			break;
		case WeaponDatabase.AmmoType.HydroShock:
			result = this.hydroShockProjectile;
			break;
		case WeaponDatabase.AmmoType.DU:
			result = this.DUProjectile;
			break;
		case WeaponDatabase.AmmoType.Explosive:
		case WeaponDatabase.AmmoType.GrenadeFrag:
		case WeaponDatabase.AmmoType.GrenadeLaunched:
		case WeaponDatabase.AmmoType.Mine:
		case WeaponDatabase.AmmoType.RPG:
		case WeaponDatabase.AmmoType.Pipebomb:
		case WeaponDatabase.AmmoType.TNT:
		case WeaponDatabase.AmmoType.Molotov:
		case WeaponDatabase.AmmoType.ClusterGrenade:
		case WeaponDatabase.AmmoType.StunGrenade:
			result = this.explosiveProjectile;
			break;
		default:
			break;
		}

		// An ammo type with no case, or a matching slot left empty, falls back to
		// normalProjectile. For example, Tracer with no tracer prefab assigned returns the normal
		// prefab. The result is still null if normalProjectile is also unset.
		if (result != null)
			return result;

		return this.normalProjectile;
	}
};


//----------------------------------------------------------------------------------------------
/// <summary>
/// projectiles for an enemy or player. normal, explosive, armor-piercing etc.
/// </summary>
public sealed class ProjectileSet : MonoBehaviour
{
	public GameObject muzzleFlash;
	public GameObject abilityWeaponMuzzleFlash;

	// Projectiles are selected from here based on Owner (player/AI/Enemy)
	public TypedProjectileGroup playerHumanProjectiles = new TypedProjectileGroup();
	public TypedProjectileGroup playerAIProjectiles = new TypedProjectileGroup();
	public TypedProjectileGroup enemyProjectiles = new TypedProjectileGroup();
	public TypedProjectileGroup enemyBossProjectiles = new TypedProjectileGroup();

	public GameObject GetProjectilePrefab(Weapon.OwnerType ownerType, WeaponDatabase.AmmoType projectileType)
	{
		// Unknown and any unlisted owner type both resolve to the player-human group.
		switch (ownerType)
		{
		case Weapon.OwnerType.PlayerAI:
			return playerAIProjectiles.GetProjectilePrefab(projectileType);
		case Weapon.OwnerType.PlayerHuman:
			return playerHumanProjectiles.GetProjectilePrefab(projectileType);
		case Weapon.OwnerType.Enemy:
			return enemyProjectiles.GetProjectilePrefab(projectileType);
		case Weapon.OwnerType.EnemyBoss:
			return enemyBossProjectiles.GetProjectilePrefab(projectileType);
		case Weapon.OwnerType.Unknown:
			return playerHumanProjectiles.GetProjectilePrefab(projectileType);
		default:
			return playerHumanProjectiles.GetProjectilePrefab(projectileType);
		}
	}

	public GameObject GetMuzzleFlash(bool isCraftWeapon = true)
	{
		// Use a custom muzzle flash for special weapons
		if (!isCraftWeapon && abilityWeaponMuzzleFlash!=null)
		{
			return abilityWeaponMuzzleFlash;
		}

		return muzzleFlash;
	}
};
