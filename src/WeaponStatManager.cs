/*
 * Counts shots per registered weapon and sums the counters by owner type. A weapon registers once
 * and keeps the index RegisterWeapon returns; the Register calls pass it back and are skipped when
 * it is out of range. The sums walk every entry and ask each for its current owner type. Nothing
 * here removes an entry, so an index stays valid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shot statistics of a level: shots fired and hit, projectiles fired, civilian kills and
/// property damage, per weapon and per owner type.
/// </summary>
public class WeaponStatManager : MonoSingletonAuto<WeaponStatManager>
{
	/// <summary>The counters of one registered weapon.</summary>
	private class WeaponStats
	{
		public Weapon weapon;
		public Weapon.OwnerType ownerType;
		public int shotsFired;
		public int projectilesFired;
		public int shotsHit;
		public int damageCash;
		public int civilianKills;

		/// <summary>
		/// While the weapon is set, its owner type is copied in; once it is null the last copied
		/// owner type is kept, so its counts still add to that owner.
		/// </summary>
		public Weapon.OwnerType CurrentOwnerType()
		{
			if (weapon != null)
			{
				ownerType = weapon.ownerType;
			}
			return ownerType;
		}
	}

	private List<WeaponStats> stats = new List<WeaponStats>();

	/// <summary>Registers a weapon and returns the index its shots are counted under.</summary>
	public static int RegisterWeapon(Weapon weapon)
	{
		WeaponStats entry = new WeaponStats();
		entry.weapon = weapon;
		entry.ownerType = weapon.ownerType;
		Instance.stats.Add(entry);
		// The new entry's position: the third registration returns 2.
		return Instance.stats.Count - 1;
	}

	private static WeaponStats Entry(int statIndex)
	{
		if (statIndex < 0 || statIndex >= Instance.stats.Count)
		{
			return null;
		}
		return Instance.stats[statIndex];
	}

	public static void RegisterShotFired(int statIndex, int shots)
	{
		WeaponStats entry = Entry(statIndex);
		if (entry != null)
		{
			entry.shotsFired += shots;
		}
	}

	public static void RegisterProjectilesFired(int statIndex, int projectiles)
	{
		WeaponStats entry = Entry(statIndex);
		if (entry != null)
		{
			entry.projectilesFired += projectiles;
		}
	}

	public static void RegisterShotHit(int statIndex, HitInfo hitInfo)
	{
		WeaponStats entry = Entry(statIndex);
		// A hit flagged ignoreHit counts neither as a hit nor for cash.
		if (entry == null || hitInfo.ignoreHit)
		{
			return;
		}
		entry.shotsHit++;
		entry.damageCash += hitInfo.scoreReward;
		// A civilian kill needs both a kill and the Civilian bit in the hit bonus flags.
		if (hitInfo.hitKill && (hitInfo.hitBonus & HitBonus.Civilian) != 0)
		{
			entry.civilianKills++;
		}
	}

	private static int Sum(Weapon.OwnerType ownerType, Func<WeaponStats, int> value)
	{
		int total = 0;
		foreach (WeaponStats entry in Instance.stats)
		{
			if (entry.CurrentOwnerType() == ownerType)
			{
				total += value(entry);
			}
		}
		return total;
	}

	public static int Global_GetShotsFired(Weapon.OwnerType ownerType)
	{
		return Sum(ownerType, x => x.shotsFired);
	}

	public static int Global_GetProjectilesFired(Weapon.OwnerType ownerType)
	{
		return Sum(ownerType, x => x.projectilesFired);
	}

	public static int Global_GetShotsHit(Weapon.OwnerType ownerType)
	{
		return Sum(ownerType, x => x.shotsHit);
	}

	public static int Global_GetDamageCash(Weapon.OwnerType ownerType)
	{
		return Sum(ownerType, x => x.damageCash);
	}

	public static int GetCivilianKills(Weapon.OwnerType ownerType)
	{
		return Sum(ownerType, x => x.civilianKills);
	}
}
