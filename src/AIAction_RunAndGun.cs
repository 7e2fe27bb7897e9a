/*
 * Runs a character along its path while shooting at the main player. Initialisation registers an
 * ALM_RunAndGun logic mode and makes it primary; that mode then calls AimToTarget and fires on
 * each update. BrainAwakeUpdate lazily hooks the weapon fire events, syncs ammo with the animator
 * and sets fireActive once the path index reaches fireNode. LateInit can trigger a running start
 * and randomise animator speed, which the logic mode's End restores to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIAction_RunAndGun : AIAction
{
	public EnemyBaseController enemyController;

	public float forwardOffset;

	public int currentAmmo;

	public static int animID_Ammo = Animator.StringToHash("TurnFire");

	public static int animID_Dir = Animator.StringToHash("LRDir");

	public static int animID_BeginWithRunTrigger = Animator.StringToHash("BeginWithRun");

	/// <summary>
	/// With no entries, animator speed is left alone. One entry fixes the speed; with two or more,
	/// a random speed is drawn between the first two.
	/// </summary>
	public List<float> runMult = new List<float>();

	public bool runStart = true;

	/// <summary>
	/// Firing is allowed once moveToPointIndex is at least this value; with -1, any index of zero
	/// or more passes.
	/// </summary>
	public int fireNode = -1;

	private float trackWeight = 1f;

	public bool fireActive;

	private float angleToTarget;

	public Vector3 vTargetAccuracyOffset = Vector3.zero;

	private bool addedWeaponCallbacks;

	public override void InitialiseAction()
	{
		base.InitialiseAction();
		logicController.RegisterLogicMode((int)AIBrainManager.ActionModes.RunAndGun, new ALM_RunAndGun(this));
		SetPrimaryLogicMode(AIBrainManager.ActionModes.RunAndGun);
		enemyController = ownerBrain.GetComponent<EnemyBaseController>();
	}

	public override void LateInit()
	{
		if (runStart)
		{
			ownerBrain.ownerAnim.SetTrigger(animID_BeginWithRunTrigger);
		}
		if (runMult.Count > 0)
		{
			if (runMult.Count == 1)
			{
				ownerBrain.ownerAnim.speed = runMult[0];
			}
			else
			{
				ownerBrain.ownerAnim.speed = UnityEngine.Random.Range(runMult[0], runMult[1]);
			}
		}
	}

	protected override int EvaluateWeight()
	{
		if (ownerBrain.isDead())
		{
			return 0;
		}
		return 999;
	}

	public bool UpdateFireDirection()
	{
		return true;
	}

	public bool OKToFirePathCheck()
	{
		return ownerBrain.moveToPointIndex >= fireNode;
	}

	public override void BrainAwakeUpdate()
	{
		if (!addedWeaponCallbacks)
		{
			RegisterWeaponFireCallbacks();
		}
		// The animator receives the ammo count read on the previous update, because currentAmmo is
		// refreshed just after.
		ownerBrain.ownerAnim.SetInteger(AIAction_Fire.animID_Ammo, currentAmmo);
		currentAmmo = ownerBrain.ownerChar.weaponProjectile[0].GetCurrentClipAmmo();
		fireActive = OKToFirePathCheck();
		ownerBrain.ownerAnim.SetBool(AIBrainManager.animID_IsAlert, true);
	}

	public override string ActionName()
	{
		return "AIAction_RunAndGun";
	}

	public override string ActionTokenName()
	{
		return "rungun";
	}

	public override string ActionStatus()
	{
		return base.ActionStatus() + $" Angle {angleToTarget:0.00} {Mathf.Acos(angleToTarget) * 57.29578f:0.00}";
	}

	protected void WeaponFiredCallback_Brain(int numberShotsFired)
	{
	}

	/// <summary>
	/// The flag is set if either weapon slot holds a weapon. With both empty, registration and the
	/// fire-delay reset are retried on every awake update.
	/// </summary>
	private void RegisterWeaponFireCallbacks()
	{
		if ((bool)ownerBrain.ownerChar.weaponProjectile[0])
		{
			ownerBrain.ownerChar.weaponProjectile[0].onFireEvent += WeaponFiredCallback_Brain;
			addedWeaponCallbacks = true;
		}
		if ((bool)ownerBrain.ownerChar.weaponProjectile[1])
		{
			ownerBrain.ownerChar.weaponProjectile[1].onFireEvent += WeaponFiredCallback_Brain;
			addedWeaponCallbacks = true;
		}
		if (enemyController != null)
		{
			enemyController.SetForcedFireDelay(0, 0f);
		}
	}

	/// <summary>
	/// The aim point leads the player by forwardOffset along the player's facing. The turn value is
	/// 1 - dot(facing, direction), negated when the target is to the right, and the LRDir parameter
	/// moves 20% toward it per call. For example, a target 90° to the right gives dot 0, so turn
	/// becomes -1 and LRDir goes from 0 to -0.2.
	/// </summary>
	public void AimToTarget()
	{
		if (EnemyManager.GetMainPlayer() == null)
		{
			return;
		}
		ownerBrain.vFireAtPos = AIBrainManager.vPlayerPos_Target + EnemyManager.GetMainPlayer().transform.forward * forwardOffset;
		Vector3 toTarget = ownerBrain.vFireAtPos - ownerBrain.transform.position;
		toTarget.y = 0f;
		toTarget.Normalize();
		Vector3 facing = ownerBrain.transform.forward;
		facing.y = 0f;
		facing.Normalize();
		float turn = 1f - Vector3.Dot(facing, toTarget);
		angleToTarget = turn;
		if (Vector3.Dot(toTarget, ownerBrain.transform.right) > 0f)
		{
			turn = 0f - turn;
		}
		float v = Mathf.Lerp(ownerBrain.ownerAnim.GetFloat(animID_Dir), turn, 0.2f);
		ownerBrain.ownerAnim.SetFloat(animID_Dir, v);
	}

	/// <summary>
	/// A high enough alert switches the brain to Run mode; the null checks guard a brain or
	/// animator that no longer exists.
	/// </summary>
	public override void Message_AlertMe(AIAlerter alerter)
	{
		if (alerter.alertLevel >= alertResponse && (bool)ownerBrain && (bool)ownerBrain.ownerAnim)
		{
			ownerBrain.SetMovementMode(AIAction_MoveTo.MovementMode.Run);
		}
	}
}
