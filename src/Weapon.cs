using System;
using UnityEngine;

/// <summary>
/// The base of every weapon (WeaponProjectile, WeaponThrown): who owns it, where its attacks
/// come from, its damage handler, its database record, its stats and its own logic controller
/// (idle, fire, reload).
/// </summary>
public abstract class Weapon : MonoBehaviour
{
	public enum OwnerType
	{
		Unknown,
		PlayerMain,
		PlayerSub,
		PlayerHuman,
		PlayerUI,
		PlayerAI,
		Enemy,
		EnemyBoss,
	}

	public enum AttackSource
	{
		Unknown,
		Player_Primary,
		Crew_Slot0,
		Crew_Slot1,
		Crew_Slot2,
		Enemy,
	}

	public OwnerType ownerType;
	public int ownerTypeMask;
	public AttackSource attackSource;
	public DamageHandler attackDamageHandler;
	public bool isCraftWeapon;
	public int abilityCardExternalID;

	protected LogicControllerBase logicController = new LogicControllerBase();

	public WeaponDatabase.WeaponInstance WeaponDBInstance { get; private set; }

	public int StatIndex { get; private set; }

	protected virtual void Awake()
	{
		StatIndex = -1;
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		logicController.UpdateController();
	}

	public void BindWeaponDB(WeaponDatabase.WeaponInstance weaponInstance)
	{
		WeaponDBInstance = weaponInstance;
	}

	/// <summary>Registers the weapon (and the weapons under the object) for shot statistics.</summary>
	public void RegisterWeapon(GameObject weaponObject)
	{
		foreach (Weapon weapon in weaponObject.GetComponentsInChildren<Weapon>(true))
		{
			weapon.StatIndex = WeaponStatManager.RegisterWeapon(weapon);
		}
	}

	public void SetIsCraftWeapon(bool craftWeapon, int abilityCardID)
	{
		isCraftWeapon = craftWeapon;
		abilityCardExternalID = abilityCardID;
	}

	public bool IsCraftWeapon()
	{
		return isCraftWeapon;
	}

	public WeaponDatabase.AmmoType GetAmmoType()
	{
		return WeaponDBInstance.ammoType;
	}

	/// <summary>A stat of the record, or as the attack damage handler (seeded from the record,
	/// changed by parts and cards) resolves it.</summary>
	private float ResolvedStat(string statName, float baseValue)
	{
		if (attackDamageHandler != null)
		{
			float resolved = attackDamageHandler.GetResolvedDamage(statName);
			if (resolved > 0f)
			{
				return resolved;
			}
		}
		return baseValue;
	}

	public virtual int GetClipCapacity(bool bBaseCapacity = false, bool flashCard = true)
	{
		if (bBaseCapacity)
		{
			return WeaponDBInstance.clipCapacity;
		}
		return (int)ResolvedStat("clip", WeaponDBInstance.clipCapacity);
	}

	public float GetReloadTime()
	{
		return ResolvedStat("reload", WeaponDBInstance.reloadTime);
	}

	public float GetBulletsPerSecond()
	{
		return ResolvedStat("rof", WeaponDBInstance.bulletsPerSecond);
	}

	public float GetBulletLifetime()
	{
		return ResolvedStat("life", WeaponDBInstance.bulletLifetime);
	}

	public float GetBulletSpeed()
	{
		return ResolvedStat("speed", WeaponDBInstance.bulletSpeed);
	}

	protected void RegisterLogicMode(int mode, LogicModeBase.BeginDelegate begin, LogicModeBase.UpdateDelegate update, LogicModeBase.EndDelegate end, LogicModeBase.ChangeDelegate change)
	{
		logicController.RegisterLogicMode(mode, begin, update, end, change);
	}

	protected void SetLogicMode(int mode)
	{
		logicController.SetLogicMode(mode);
	}

	protected int GetLogicMode()
	{
		return logicController.GetLogicMode();
	}
}
