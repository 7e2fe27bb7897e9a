using System;
using UnityEngine;

/// <summary>
/// Shot statistics of a level: shots fired and hit, projectiles fired, civilian kills and
/// property damage, per weapon and per owner type.
/// </summary>
public class WeaponStatManager : MonoSingletonAuto<WeaponStatManager>
{
	public static void RegisterShotFired(int statIndex, int shots)
	{
		throw new NotImplementedException();
	}

	public static void RegisterProjectilesFired(int statIndex, int projectiles)
	{
		throw new NotImplementedException();
	}

	public static void RegisterShotHit(int statIndex, HitInfo hitInfo)
	{
		throw new NotImplementedException();
	}

	public static int Global_GetShotsFired(Weapon.OwnerType ownerType)
	{
		throw new NotImplementedException();
	}

	public static int Global_GetProjectilesFired(Weapon.OwnerType ownerType)
	{
		throw new NotImplementedException();
	}

	public static int Global_GetShotsHit(Weapon.OwnerType ownerType)
	{
		throw new NotImplementedException();
	}

	public static int Global_GetDamageCash(Weapon.OwnerType ownerType)
	{
		throw new NotImplementedException();
	}

	public static int GetCivilianKills(Weapon.OwnerType ownerType)
	{
		throw new NotImplementedException();
	}
}
