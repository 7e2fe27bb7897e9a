using System;
using UnityEngine;

/// <summary>
/// The combat weapon table: the record of each weapon by external ID, the instances made from
/// them, their asset paths, and the ammo and weapon types.
/// </summary>
public class WeaponDatabase : MonoSingletonAuto<WeaponDatabase>
{
	public enum AmmoType
	{
		Undefined = -1,
		Normal,
		DumDum,
		ArmourPiercing,
		Tracer,
		Incendiary,
		HydroShock,
		DU,
		Explosive,
		GrenadeFrag,
		GrenadeLaunched,
		Mine,
		RPG,
		Pipebomb,
		TNT,
		Molotov,
		ClusterGrenade,
		StunGrenade,
	}

	public enum WeaponType
	{
		Undefined,
		Shotgun,
		ThrownGrenade,
	}

	public enum WeaponID
	{
		None,
	}

	/// <summary>One weapon record of the table.</summary>
	public class WeaponDBItem
	{
		public int externalID;
		public string name;
		public WeaponType type;
		public AmmoType ammoType;
		public int fireType;
		public string animType;
		public string projectileSet;
		public string prefabPath;
		public int clipCapacity;
		public float reloadTime;
		public float bulletsPerSecond;
		public float bulletAttack;
		public int burstCount;
		public int blastCount;
		public float spread;
		public string soundShotPlayer;
		public string soundShotEnemy;
		public string[] soundShotAlternate;
		public string soundShotReload;
		public string soundCasing;
	}

	/// <summary>The record of one weapon as it is given to a character.</summary>
	public class WeaponInstance : WeaponDBItem
	{
		public bool CraftWeapon()
		{
			throw new NotImplementedException();
		}
	}

	public static int INFINITE_AMMO_CLIP_SIZE
	{
		get { throw new NotImplementedException(); }
	}

	public static void LoadData()
	{
		throw new NotImplementedException();
	}

	public static WeaponDBItem GetWeaponByID(int externalID)
	{
		throw new NotImplementedException();
	}

	public static WeaponInstance CreateWeaponInstance(int externalID)
	{
		throw new NotImplementedException();
	}

	public static bool IsDualWield(int externalID)
	{
		throw new NotImplementedException();
	}

	public static string WeaponAssetFullPath(string prefabPath)
	{
		throw new NotImplementedException();
	}

	public static string WeaponAssetPathFromID(int externalID)
	{
		throw new NotImplementedException();
	}

	public static string WeaponAssetPrefabName(string prefabPath)
	{
		throw new NotImplementedException();
	}
}
