/*
 * Times a pop-up civilian's exposure. After an up time derived from the controller's aggression,
 * it fires the hide trigger, and before then it plays occasional extended idles. Near the end of
 * the hide animation it asks the brain for removal. The timers are set once in InitialiseAction,
 * which reads aggression from the EnemyBaseController on the brain's object.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIAction_CivilianPopUp : AIAction {

	public static int animID_SpawnTrigger = Animator.StringToHash( "SpawnTrigger" );
	public static int animID_HideTrigger = Animator.StringToHash( "HideTrigger" );
	public static int animID_ExtendedIdleTrigger = Animator.StringToHash( "TauntTrigger" );		// Animator remapped an existing parameter name here to save animation name changes
	
	protected static int spawnAnimID = Animator.StringToHash( "SpawnAnim" );
	
	public List< int > spawnAnims = new List< int >();
	public bool instantOffscreen = true;
	
	private static int animState_SpawnAnim = Animator.StringToHash( "Base Layer.SpawnAnim" );
	private static int animState_HideAnim = Animator.StringToHash( "Base Layer.HideAnim" );
	
	private float totalUpTime = 4.0f;
	
	private float extendedIdleDelay = 2.0f;		// less than total up time - set randomly
	
	private float upTimer = 0.0f;
	private float extendedIdleTimer = 0.0f;
	
	private float aggression = 1.0f;	// Taken from brain

	public AIAction_CivilianPopUp()
	{
	}

	public override void InitialiseAction()
	{
		base.InitialiseAction();
		
		EnemyBaseController controller = ownerBrain.GetComponent< EnemyBaseController >();
		aggression = controller.aggression;
		
		SetupTimers();
	}
	
	private void SetupTimers()
	{
		// being behind cover longer makes us less aggressive 3.0 -> 5.0
		totalUpTime = Mathf.Lerp( 3.0f, 5.0f, aggression );
		// Mathf.Lerp clamps aggression to 0..1, so the base is 3 to 5 seconds and this line adds
		// up to one more; aggression 1 gives 5 to 6 seconds.
		totalUpTime += Random.Range( 0.0f, 1.0f );
		
		extendedIdleDelay = Random.Range( 2.0f, totalUpTime );
		
		// Example: a total of 4.5 with a delay of 3.6 is a ratio of 0.8, so the idle moves to
		// 10000 and never fires before hiding. A delay of 3.0 (ratio 0.67) is kept.
		if( ( extendedIdleDelay / totalUpTime ) > 0.75f )
			extendedIdleDelay = 10000.0f;	// too close to the end up timer, just forget about it
	}
	
	public override void LateInit()
	{
	}
	
	protected override int EvaluateWeight ()
	{
		return (int)AIAction.ActionWeights.COWER;
	}
	
	public bool inHide()
	{
		// Compares against the full-path hash of the hide state on layer 0.
		return ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo( 0 ).nameHash == animState_HideAnim;
	}
	
	public override void BrainActiveUpdate ()
	{
		// Once in the hide state this only waits, and HandleRemoval is requested on every frame
		// after the animation passes 95%.
		if( inHide() )
		{
			// Hide animation has nearly finished, request removal
			if( ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo( 0 ).normalizedTime > 0.95f )
				ownerBrain.HandleRemoval(false);
		}
		else
		{
			upTimer += Time.deltaTime;
			// Clearing okToShoot makes the hide trigger fire only once, even though this branch
			// runs every frame after the up time.
			if( upTimer > totalUpTime )
			{
				if( ownerBrain.okToShoot )
				{
					ownerBrain.okToShoot = false;
					ownerBrain.ownerAnim.SetTrigger( animID_HideTrigger );
				}
			}
			else
			{
				extendedIdleTimer += Time.deltaTime;
				if( extendedIdleTimer > extendedIdleDelay )
				{
					// Extended Idle
					extendedIdleTimer = 0.0f;
					ownerBrain.ownerAnim.SetTrigger( animID_ExtendedIdleTrigger );
				}
			}
		}
	}
	
	//*** Action Interface Stuff ***
	
	public override string ActionName ()
	{
		return "AIAction_CivilianPopUp";
	}
	
	public override string ActionTokenName ()
	{
		return "civpopup";
	}
	
	public override string ActionStatus ()
	{
		string status = base.ActionStatus() + string.Format( "Time {0}/{1} ExtIdle {2}/{3}", upTimer, totalUpTime, extendedIdleTimer, extendedIdleDelay );
				
		return status;
	}
}
