using UnityEngine;

/// <summary>
/// 
/// A cut down version of the default logic mode that gives access to the action.
/// 
/// This is useful if a custom action is required with access to the action stuff.
/// 
/// </summary>
public class ALM_Fire : AIActionLogicMode
{
	AIAction_Fire ownerActionFire;
	
	public ALM_Fire(AIAction newOwnerAction)
	{
		this.ownerBrain = newOwnerAction.ownerBrain;
		this.ownerAction = newOwnerAction;
		
		ownerActionFire = (AIAction_Fire)ownerAction;
	}

	public override void Begin (int prevMode)
	{
		if(ownerBrain.ownerChar.weaponProjectile == null)
			return;

		ownerActionFire.currentAmmo = ownerBrain.ownerChar.weaponProjectile[0].GetCurrentClipAmmo();
		ownerActionFire.currentFireTime = 0;
		ownerActionFire.shotsFired = 0;
	}

	//The idea here is to move the decision to fire logic to somewhere more centralised
	public override void Update()
	{
		if(ownerBrain.ownerChar.weaponProjectile == null)
			return;


		if(ownerActionFire.enemyController && ownerActionFire.OKToFireAnimCheck())
		{
			ownerActionFire.enemyController.UpdateAimFire(ownerActionFire.vAimAt);
		}
	}

	public override void End (int nextMode)
	{
		ownerActionFire.ResetOnModeExit();
	}
}
