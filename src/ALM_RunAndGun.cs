/*
 * Logic mode used by AIAction_RunAndGun. Each update while the brain lives, it aims. It fires at
 * vFireAtPos only when an enemy controller exists, ammo is above zero and fireActive is set. End
 * restores animator speed to 1.
 */
using UnityEngine;

public class ALM_RunAndGun : AIActionLogicMode
{
	private AIAction_RunAndGun ownerActionFire;

	public ALM_RunAndGun(AIAction newOwnerAction)
	{
		ownerBrain = newOwnerAction.ownerBrain;
		ownerAction = newOwnerAction;
		// Passing any action other than AIAction_RunAndGun throws InvalidCastException here.
		ownerActionFire = (AIAction_RunAndGun)ownerAction;
	}

	public override void Begin(int prevMode)
	{
	}

	public override void Update()
	{
		if (!ownerActionFire.ownerBrain.isDead())
		{
			ownerActionFire.AimToTarget();
			if ((bool)ownerActionFire.enemyController && ownerActionFire.currentAmmo > 0 && ownerActionFire.fireActive)
			{
				ownerActionFire.enemyController.UpdateAimFire(ownerBrain.vFireAtPos);
			}
		}
	}

	public override void End(int nextMode)
	{
		ownerBrain.ownerAnim.speed = 1f;
	}
}
