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
		throw new NotImplementedException();
	}

	protected virtual void Start()
	{
		throw new NotImplementedException();
	}

	protected virtual void Update()
	{
		throw new NotImplementedException();
	}

	public void BindWeaponDB(WeaponDatabase.WeaponInstance weaponInstance)
	{
		throw new NotImplementedException();
	}

	public void RegisterWeapon(GameObject weaponObject)
	{
		throw new NotImplementedException();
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
		throw new NotImplementedException();
	}

	public virtual int GetClipCapacity(bool bBaseCapacity = false, bool flashCard = true)
	{
		throw new NotImplementedException();
	}

	public float GetReloadTime()
	{
		throw new NotImplementedException();
	}

	public float GetBulletsPerSecond()
	{
		throw new NotImplementedException();
	}

	public float GetBulletLifetime()
	{
		throw new NotImplementedException();
	}

	public float GetBulletSpeed()
	{
		throw new NotImplementedException();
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
