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

	private static List<WeaponBaseCardDefinition> baseCards;
	private static List<WeaponCraftPartCardDefinition> craftParts;

	/// <summary>Requests the weapon data: the records of the weapons that are not crafted, the base weapons
	/// and their craft parts.</summary>
	public static void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistWeaponDatabase.JSON", LoadWeapons);
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistWeaponBaseCards.JSON", LoadBaseCards);
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistWeaponCraftPartCards.JSON", LoadCraftParts);
	}

	/// <summary>The records as the data holds them: the UI player's default weapon and the ability weapons.</summary>
	public static bool LoadWeapons(string data)
	{
		List<WeaponDBItem> items;
		try
		{
			items = ZalleLix.ToObject<List<WeaponDBItem>>(data, ZalleLix.JsonLib.FastJson);
		}
		catch (Exception)
		{
			return false;
		}
		foreach (WeaponDBItem item in items)
		{
			weapons[item.externalID] = item;
		}
		return true;
	}

	public static bool LoadBaseCards(string data)
	{
		try
		{
			baseCards = ZalleLix.ToObject<List<WeaponBaseCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
		}
		catch (Exception)
		{
			return false;
		}
		BuildCraftWeapons();
		return true;
	}

	public static bool LoadCraftParts(string data)
	{
		try
		{
			craftParts = ZalleLix.ToObject<List<WeaponCraftPartCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
		}
		catch (Exception)
		{
			return false;
		}
		BuildCraftWeapons();
		return true;
	}

	/// <summary>Once both files are in: one record per base weapon, under the craft weapon ID of
	/// its type, its stats resolved from the damage strings of its initial craft parts.</summary>
	private static void BuildCraftWeapons()
	{
		if (baseCards == null || craftParts == null)
		{
			return;
		}
		foreach (WeaponBaseCardDefinition card in baseCards)
		{
			int externalID = MonoSingletonAuto<MetaWeaponManager>.Instance.CraftWeaponDBidFromType(card.type);
			if (externalID < 0)
			{
				continue;
			}
			string damage = string.Empty;
			foreach (WeaponCraftPartCardDefinition part in craftParts)
			{
				if (card.initialCraftParts != null && Array.IndexOf(card.initialCraftParts, part.friendlyID) >= 0 && !string.IsNullOrEmpty(part.damageString))
				{
					damage += " " + part.damageString;
				}
			}
			DamageHandler stats = new DamageHandler();
			stats.ParseAttacker(damage, null);

			WeaponDBItem item = new WeaponDBItem();
			item.externalID = externalID;
			item.name = card.friendlyID;
			item.type = Enum.IsDefined(typeof(WeaponType), card.type) ? (WeaponType)Enum.Parse(typeof(WeaponType), card.type) : WeaponType.Undefined;
			item.ammoType = AmmoType.Normal;
			item.fireType = Enum.IsDefined(typeof(WeaponProjectile.FireMode), card.type) ? (int)Enum.Parse(typeof(WeaponProjectile.FireMode), card.type) : (int)WeaponProjectile.FireMode.Single;
			item.animType = Enum.IsDefined(typeof(WeaponResourceHolder.AnimControllerType), card.type) ? card.type : WeaponResourceHolder.AnimControllerType.Regular.ToString();
			item.projectileSet = WeaponResourceHolder.ProjectileSetTypes.Set_AR.ToString();
			item.prefabPath = string.Empty;
			item.bulletAttack = stats.GetResolvedDamage("base");
			item.clipCapacity = (int)stats.GetResolvedDamage("clip");
			item.reloadTime = stats.GetResolvedDamage("reload");
			item.bulletsPerSecond = stats.GetResolvedDamage("rof");
			item.bulletSpeed = stats.GetResolvedDamage("speed");
			item.bulletLifetime = stats.GetResolvedDamage("life");
			item.burstCount = 1;
			item.blastCount = 1;
			weapons[externalID] = item;
		}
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
