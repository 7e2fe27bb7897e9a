/*
 * Raises the animator's IsAlert flag when an alert message meets alertResponse or the global alert
 * level exceeds alertGlobal, and clears the flag once alertCounter runs out. Each reaction resets
 * the counter to alertDuration, so a sustained global alert keeps the flag up.
 */
using UnityEngine;

public class AIAction_Alert : AIAction {
	
	public int alertGlobal = 0;		// if >= 0 this AI trigger a local alert when the global level is above this level
	
	public float alertDuration = 15.0f;
	public float alertCounter = 3.0f;

	public AIAction_Alert()
	{
	}

	public override void InitialiseAction()
	{
		base.InitialiseAction();
		
		// An unset response becomes 0, so any alert message at level 0 or higher triggers a
		// reaction.
		InitUnsetAlertResponse( 0 );
	}
	
	protected override int EvaluateWeight ()
	{
		return 999;
	}
	
	public override void BrainAwakeUpdate ()
	{
		// Counts down only while the flag is set. With alertDuration 15, the flag drops about 15
		// seconds after the last reaction and the counter is re-armed to 15.
		if( ownerBrain.ownerAnim.GetBool( AIBrainManager.animID_IsAlert ) )
		{
			alertCounter -= Time.deltaTime;
			if( alertCounter < 0 )
			{
				alertCounter = alertDuration;
				ownerBrain.ownerAnim.SetBool( AIBrainManager.animID_IsAlert, false );
			}
		}
	}
	
	public override void BrainUpdate ()
	{
		if( alertGlobal >= 0 && MonoSingleton<AIAlertManager>.Instance.globalAlertLevel > alertGlobal )
		{
			ReactToAlert();
		}
	}
	
	//*** Action Interface Stuff ***
	
	public override string ActionName ()
	{
		return "AIAction_Alert";
	}
	
	public override string ActionTokenName ()
	{
		return "alert";
	}
	
	public override string ActionStatus ()
	{
		return base.ActionStatus() + string.Format( " Alert {0:0.0}s", alertCounter );
	}
	
	public override void Message_AlertMe ( AIAlerter alerter )
	{
		if( alerter.alertLevel < alertResponse )
			return;
		
		ReactToAlert();
	}
	
	void ReactToAlert()
	{
		alertCounter = alertDuration;
		if( ownerBrain != null && ownerBrain.ownerAnim != null && ownerBrain.ownerAnim.GetBool( AIBrainManager.animID_IsAlert ) == false )
		{
			// The int overload of Random.Range excludes its upper bound, giving 1, 2 or 3.
			ownerBrain.ownerAnim.SetFloat( AIBrainManager.animID_RandomAnim, Random.Range(1,4) );
			ownerBrain.ownerAnim.SetBool( AIBrainManager.animID_IsAlert, true );
		}
	}
}
