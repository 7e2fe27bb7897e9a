using System;
using System.Collections.Generic;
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
		public float bulletSpeed;
		public float bulletLifetime;
		public string soundShotPlayer;
		public string soundShotEnemy;
		public string[] soundShotAlternate;
		public string soundShotReload;
		public string soundCasing;
	}

	/// <summary>The record of one weapon as it is given to a character.</summary>
	public class WeaponInstance : WeaponDBItem
	{
		/// <summary>The player's crafted weapons are the records 1100 to 1199.</summary>
		public bool CraftWeapon()
		{
			return externalID >= 1100 && externalID <= 1199;
		}
	}

	private static Dictionary<int, WeaponDBItem> weapons = new Dictionary<int, WeaponDBItem>();

	/// <summary>A clip this large never empties: the ammo a weapon starts with (WeaponProjectile.ammo).</summary>
	public static int INFINITE_AMMO_CLIP_SIZE
	{
		get { return 9999999; }
	}

	public static void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistWeaponBaseCards.JSON", LoadWeaponData);
	}

	/// <summary>Reads the weapon records of the weapon card data, keyed by external ID.</summary>
	public static bool LoadWeaponData(string data)
	{
		try
		{
			List<WeaponDBItem> items = ZalleLix.ToObject<List<WeaponDBItem>>(data, ZalleLix.JsonLib.FastJson);
			Dictionary<int, WeaponDBItem> table = new Dictionary<int, WeaponDBItem>();
			foreach (WeaponDBItem item in items)
			{
				table[item.externalID] = item;
			}
			weapons = table;
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}

	public static WeaponDBItem GetWeaponByID(int externalID)
	{
		WeaponDBItem item;
		weapons.TryGetValue(externalID, out item);
		return item;
	}

	public static WeaponInstance CreateWeaponInstance(int externalID)
	{
		WeaponDBItem item = GetWeaponByID(externalID);
		if (item == null)
		{
			return null;
		}
		WeaponInstance instance = new WeaponInstance();
		foreach (System.Reflection.FieldInfo field in typeof(WeaponDBItem).GetFields())
		{
			field.SetValue(instance, field.GetValue(item));
		}
		return instance;
	}

	public static bool IsDualWield(int externalID)
	{
		WeaponDBItem item = GetWeaponByID(externalID);
		return item != null && (item.fireType == (int)WeaponProjectile.FireMode.DualWieldSingle || item.fireType == (int)WeaponProjectile.FireMode.DualWieldAutomatic);
	}

	/// <summary>The records hold the full asset path of each weapon prefab.</summary>
	public static string WeaponAssetFullPath(string prefabPath)
	{
		return prefabPath;
	}

	public static string WeaponAssetPathFromID(int externalID)
	{
		WeaponDBItem item = GetWeaponByID(externalID);
		if (item == null)
		{
			return string.Empty;
		}
		return WeaponAssetFullPath(item.prefabPath);
	}

	public static string WeaponAssetPrefabName(string prefabPath)
	{
		return System.IO.Path.GetFileNameWithoutExtension(prefabPath);
	}
}
