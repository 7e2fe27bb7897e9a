/*
 * Base class for an AI behaviour that a brain weighs, activates and updates. Evaluate stores a
 * weight, either from EvaluateWeight or a forced value. ActivateAction and DeactivateAction switch
 * the action's LogicControllerBase between the Inactive mode and the primary mode recorded by
 * SetPrimaryLogicMode. UpdateFromBrain and LateUpdateFromBrain pass each call on to the hooks
 * selected by updateStates. InitialiseAction must run before activation, because it registers the
 * Inactive mode that these switches rely on.
 */
using UnityEngine;

public class AIAction {
	
	/// <summary>
	/// Weight scale for EvaluateWeight results. DEATH outranks HIT and INTRO, which outrank the
	/// ordinary actions, and BasicStatus prints the two FORCE extremes by name instead of as
	/// numbers.
	/// </summary>
	public enum ActionWeights {
		FORCE_REMOVE	= -99999,
		NEVER 			= -1,
		
		BASE			= 1000,
		PATROL 			= 1050,
		FIRE			= 1075,
		MOVETO			= 1080,
		COWER			= 1085,
		SUMMON			= 1090,
		
		INTRO			= 1450,
		HIT				= 1500,
		DEATH			= 2000,
		
		DEATH_FLEE		= 2001,
		BACKGROUND		= 999,
		
		
		FORCE_ACTIVE	= 99999,
	}

	/// <summary>
	/// Bit flags tested with &amp;, so values combine: 6 (AwakeUpdate | ActiveUpdate) runs those
	/// two hooks but not the plain Update ones.
	/// </summary>
	public enum ActionUpdateState
	{
		Update			= 1,
		AwakeUpdate		= 2,
		ActiveUpdate	= 4,
	}
	
	protected AIBrainManager.ActionModes primaryActionMode;
	
	public UnityEngine.RuntimeAnimatorController animController = null;
	protected LogicControllerBase logicController = new LogicControllerBase();
	public ActionUpdateState updateStates = ActionUpdateState.Update;
	
	public AIBrain ownerBrain = null;
	public int actionWeight = (int)ActionWeights.NEVER;
	/// <summary>
	/// 200 marks the response as unset, so InitUnsetAlertResponse replaces it only while it still
	/// equals 200.
	/// </summary>
	public int alertResponse = 200;
	
	public bool removeMeFromBrain = false;
	public string evaluateWeightReason = "UNKNOWN";

	public AIAction()
	{
	}
	
	public AIAction( AIBrain owner )
	{
	}
	
	public int ActionWeight()
	{
		return actionWeight;
	}
	
	public LogicControllerBase LogicController()
	{
		return logicController;
	}
	
	public virtual void InitialiseAction()
	{
		logicController.RegisterLogicMode((int)AIBrainManager.ActionModes.Inactive, new ALM_Inactive());
	}
	
	public void InitUnsetAlertResponse( int alertLevel )
	{
		if( alertResponse == 200 ) alertResponse = alertLevel;
	}
	
	public virtual void LateInit()
	{
	}
	
	/// <summary>
	/// Forces the controller to Inactive and only records the new mode; nothing runs in it until
	/// ActivateAction.
	/// </summary>
	protected void SetPrimaryLogicMode( AIBrainManager.ActionModes newPrimaryLogicMode )
	{
		logicController.SetLogicMode( (int)AIBrainManager.ActionModes.Inactive );
		primaryActionMode = newPrimaryLogicMode;
	}

	protected virtual bool RemoveActionOnDeactivate()
	{
		return false;
	}
	
	public void ActivateAction()
	{
		// Only leaves Inactive, so calling this while already in another mode does nothing, as it
		// also does when no real primary mode was recorded.
		if( logicController.CurrentMode == (int)AIBrainManager.ActionModes.Inactive && primaryActionMode != AIBrainManager.ActionModes.Inactive 
			&& primaryActionMode != AIBrainManager.ActionModes.None )
			logicController.SetLogicMode( (int)primaryActionMode );
	}
	
	public void DeactivateAction()
	{
		if( logicController.CurrentMode != (int)AIBrainManager.ActionModes.Inactive )
			logicController.SetLogicMode( (int)AIBrainManager.ActionModes.Inactive );	
		
		// Reassigned on every deactivation, so a later call with RemoveActionOnDeactivate
		// returning false clears an earlier request.
		removeMeFromBrain = RemoveActionOnDeactivate();
	}
	
	/// <summary>
	/// -1 means evaluate normally, so NEVER (also -1) cannot be forced. Evaluate(99999) stores
	/// FORCE_ACTIVE without calling EvaluateWeight.
	/// </summary>
	public int Evaluate( int forcedWeight = -1 )
	{
		if( forcedWeight != -1 )
			actionWeight = forcedWeight;
		else
			actionWeight = EvaluateWeight();
		
		return actionWeight;
	}
	
	protected virtual int EvaluateWeight()
	{
		return 0;
	}
	
	/// <summary>
	/// Hooks run in Update, AwakeUpdate, ActiveUpdate order. With the default flags only
	/// BrainUpdate runs, so overrides of the other hooks need their bits set in updateStates.
	/// </summary>
	public virtual void UpdateFromBrain()
	{
		if( ( updateStates & ActionUpdateState.Update ) > 0 )
			BrainUpdate();
		
		if( ( updateStates & ActionUpdateState.AwakeUpdate ) > 0 )
			BrainAwakeUpdate();
		
		if( ( updateStates & ActionUpdateState.ActiveUpdate ) > 0 )
			BrainActiveUpdate();
	}
	
	public virtual void LateUpdateFromBrain()
	{
		if( ( updateStates & ActionUpdateState.Update ) > 0 )
			BrainLateUpdate();
		
		if( ( updateStates & ActionUpdateState.AwakeUpdate ) > 0 )
			BrainAwakeLateUpdate();
		
		if( ( updateStates & ActionUpdateState.ActiveUpdate ) > 0 )
			BrainActiveLateUpdate();
	}
	
	public virtual void BrainAwakeUpdate()	{}
	
	public virtual void BrainUpdate()		{}
	
	public virtual void BrainActiveUpdate()	{}
	
	public virtual void BrainAwakeLateUpdate()	{}
	
	public virtual void BrainLateUpdate()		{}
	
	public virtual void BrainActiveLateUpdate()	{}
	
	
	
	public virtual string ActionName()
	{
		return "AIAction - BASE";
	}
	
	public virtual string ActionTokenName()
	{
		return "unset";
	}
	
	public void SetActionOwnerBrain( AIBrain owner )
	{
		ownerBrain = owner;
	}
	
	/// <summary>
	/// Example: weight 1085 in the Inactive mode for the cower action gives "[1085] AIAction_Cower
	/// Logic 'Inactive'".
	/// </summary>
	public string BasicStatus()
	{
		string AILogicMode = "NO LOGIC MODE";
		
		if( logicController != null )
			AILogicMode = ( (AIBrainManager.ActionModes)logicController.CurrentMode ).ToString();
		
		string actionWeightString = string.Format( "[{0}]", ActionWeight() );
		if( ActionWeight() == (int)AIAction.ActionWeights.FORCE_ACTIVE )
			actionWeightString = "[FORCE_ACTIVE]";
		else if( ActionWeight() == (int)AIAction.ActionWeights.FORCE_REMOVE )
			actionWeightString = "[FORCE_REMOVE]";
		
		return string.Format( "{0} {1} Logic '{2}'", actionWeightString, ActionName(), AILogicMode );
	}

	public virtual string ActionStatus()
	{
		return BasicStatus();
	}
	
	// Messages for brain to pass action while created/destroyed
	public virtual bool ActionProcessHit( HitInfo hitInfo )
	{
		return false;
	}
	
	// Computer controlled message handlers, may or may not actually be "messages" but whatever
	public virtual void Message_AlertMe( AIAlerter alerter )
	{
		
	}

	public virtual void Message_LocationReached( bool lastNode )
	{
		
	}

	public virtual void Message_NewLocationSet()
	{
		
	}
	
	// Listeners on the animator events
	public virtual void OnAnimEvent_AIBrainHandler( int i )
	{
		
	}
	
	public virtual void PostWeaponAdd()
	{
		
	}
}
