using System;
using UnityEngine;

/// <summary>
/// The base of every character (Player, EnemyBaseController): animator, logic controller,
/// health, weapons, hit and death handling, bone lookup, glow and crowns, and removal flags.
/// </summary>
public abstract class CharController : MonoBehaviour
{
	/// <summary>Character-type bits; GetCharacterTypeMask ors them together.</summary>
	[Flags]
	public enum CType
	{
		Crew = 1,
		MainPlayer = 2,
		SideKick = 4,
		Male = 8,
		Female = 16,
		Dead = 32,
	}

	public Animator anim;
	public AnimatorStateInfo currentBaseState;
	public AnimatorStateInfo nextBaseState;
	public LogicControllerBase logicController = new LogicControllerBase();
	public Health healthComponent;
	public AIBrain aiBrain;
	public CharBaseSpawn spawnNode;
	public DamageHandler damageHandlerRef;
	public Transform[] weapon;
	public WeaponProjectile[] weaponProjectile;
	public Transform headBone;
	public Transform transformLeftFoot;
	public bool specialTarget;
	public int CharMask;

	protected virtual void Start()
	{
		throw new NotImplementedException();
	}

	protected virtual void Update()
	{
		throw new NotImplementedException();
	}

	public virtual bool IsActive()
	{
		throw new NotImplementedException();
	}

	public virtual bool IsDead()
	{
		throw new NotImplementedException();
	}

	public virtual bool IsFemale()
	{
		throw new NotImplementedException();
	}

	public void SetIsFemale(bool isFemale)
	{
		throw new NotImplementedException();
	}

	public virtual int GetCharacterTypeMask()
	{
		throw new NotImplementedException();
	}

	public virtual void SetSpawnNode(CharBaseSpawn spawn)
	{
		throw new NotImplementedException();
	}

	public virtual void OnPause(bool doPause)
	{
		throw new NotImplementedException();
	}

	public virtual bool CanBeHit(bool Explosion = false)
	{
		throw new NotImplementedException();
	}

	public virtual void Hit(HitInfo hitinfo)
	{
		throw new NotImplementedException();
	}

	public virtual void GetScore(HitInfo hitInfo)
	{
		throw new NotImplementedException();
	}

	public virtual void OnDeath(HitInfo hitinfo)
	{
		throw new NotImplementedException();
	}

	public virtual void DoAmmoSwap()
	{
		throw new NotImplementedException();
	}

	protected float ApplyHitDamage(HitInfo hitinfo)
	{
		throw new NotImplementedException();
	}

	public float GetHealth()
	{
		throw new NotImplementedException();
	}

	public Transform GetHead()
	{
		throw new NotImplementedException();
	}

	public Vector3 GetHeadPos()
	{
		throw new NotImplementedException();
	}

	public Vector3 GetGameRootPos()
	{
		throw new NotImplementedException();
	}

	public Transform SearchHierarchyForBone(Transform root, string boneName)
	{
		throw new NotImplementedException();
	}

	public void RotateTowardsDest(float turnRate, Vector3 destination, out float relativeHeading)
	{
		throw new NotImplementedException();
	}

	public bool IsFlaggedForRemoval()
	{
		throw new NotImplementedException();
	}

	public void ClearFlaggedForRemoval()
	{
		throw new NotImplementedException();
	}

	public void SetWeapon(Transform weaponToAttach)
	{
		throw new NotImplementedException();
	}

	public void SetWeapon2(Transform weaponToAttach)
	{
		throw new NotImplementedException();
	}

	public void DetachWeapon()
	{
		throw new NotImplementedException();
	}

	public void DestroyWeapon()
	{
		throw new NotImplementedException();
	}

	public void AddProp(Transform prop)
	{
		throw new NotImplementedException();
	}

	public void DestroyProps()
	{
		throw new NotImplementedException();
	}

	protected void DoFire(int shots, GameObject target)
	{
		throw new NotImplementedException();
	}

	public void SetGlowColour(Color colour)
	{
		throw new NotImplementedException();
	}

	public void SetCrownVisibility(bool visible)
	{
		throw new NotImplementedException();
	}

	protected void DoMaintainCrowns(bool playerCrown, bool cartelCrown)
	{
		throw new NotImplementedException();
	}

	protected void CreateShadow(GameObject shadowPlane)
	{
		throw new NotImplementedException();
	}
}
