/// <summary>
/// AIAction_Flee.
/// 
/// Drops the character into a flee action.  The target is only tested and transitions are made at the end of a move-to point.  So the character might finish their cover point & path before fleeing.
/// 
/// Basically this is a very simple strategy addition - i.e. reacting to the transition of the brain to an activated flee state.
/// 
/// </summary>
using UnityEngine;

public class AIAction_Flee : AIAction_MoveTo
{
	private bool fleeActivated = false;
	private enum FleeOn
	{
		Hit = 0x01,
		Alert = 0x02
	}
	[HideInInspector]
	public int fleeOn = (int)(FleeOn.Hit | FleeOn.Alert);
	public bool alwaysFlee = false;
	public bool fleePath = false;
	public bool fleeStraight = false;
	public bool fleeOnDeath = false;
	
	public static int animID_InstantFleeTrigger = Animator.StringToHash("InstantFleeTrigger");
	
	public override void InitialiseAction ()
	{
		base.InitialiseAction ();
		
		fleeActivated = false;
		
		InitUnsetAlertResponse(15);
	}
	
	public override void LateInit()
	{
		if (alwaysFlee)
		{
			ownerBrain.ownerAnim.SetTrigger(animID_InstantFleeTrigger);
			ActivateFlee();
		}
	}
	
	public override string ActionName()
	{
		return "AIAction_Flee";
	}
	
	public override string ActionTokenName()
	{
		return "flee";
	}
	
	protected override int EvaluateWeight()
	{
		// don't flee if we've fled juste yet
		if (fleeActivated)
		{
			if(fleeOnDeath)
				return (int)ActionWeights.DEATH_FLEE;
			
			return base.EvaluateWeight();
		}
		else
			return (int)(ActionWeights.NEVER);
	}
	
	private void ActivateFlee()
	{
		if (!fleeActivated)
		{
			switch (ownerBrain.enemyType)
			{
				case AIBrain.EnemyType.CivilianFemale:
					Fabric.EventManager.Instance.PostEvent("NSV/Civilian_Female_Scream", ownerBrain.gameObject);
					break;
				case AIBrain.EnemyType.CivilianMale:
					Fabric.EventManager.Instance.PostEvent("NSV/Civilian_Male_Scream", ownerBrain.gameObject);
					break;
			}
			
			fleeActivated = true;
			ownerBrain.ownerAnim.SetBool(AIBrainManager.animID_IsAlert, true);
			ownerBrain.SetMovementMode( AIAction_MoveTo.MovementMode.Run);
			
			// set destination?
			if (!fleePath && ownerBrain.ownerChar.spawnNode.positionPoints.Count > 0)
				ownerBrain.SetMoveToIndex(ownerBrain.ownerChar.spawnNode.positionPoints.Count - 1);
			
			// simply choose a forward vector and run until you've no longer been hit
			if(fleeStraight)
			{
				Vector3 awayDirection = (ownerBrain.vStandPos - ownerBrain.transform.position);
				awayDirection.y = 0.0f;
				awayDirection.Normalize();
				if (awayDirection == Vector3.zero)
					awayDirection = -ownerBrain.transform.forward;
				awayDirection *= 2000.0f;
				ownerBrain.SetMoveToPosition(ownerBrain.transform.position + awayDirection);
			}			
		}
	}
	
	public override bool ActionProcessHit(HitInfo hitInfo)
	{
		if (!fleeOnDeath)
			ActivateFlee();

		// Never ends processing.
		return false;
	}
	
	public override void Message_AlertMe(AIAlerter alerter)
	{
		if(alerter.alertLevel < alertResponse)
			return;

		if (!fleeOnDeath)
			ActivateFlee();
	}
	
	public override void BrainUpdate ()
	{
		if (!fleeOnDeath)
		{
			if (alwaysFlee)
				ActivateFlee();
			else if (MonoSingleton<AIAlertManager>.Instance.globalAlertLevel > alertResponse)
				ActivateFlee();
		}
		else if (ownerBrain.isDead())
		{ 
			ActivateFlee();			
		}
	}
}
