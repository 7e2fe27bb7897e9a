/*
 * Latches the owner into cowering on its first hit, on a qualifying alert message, or when the
 * global alert level exceeds alertResponse. From then on EvaluateWeight returns COWER instead of
 * 0.
 */
using UnityEngine;


public class AIAction_Cower : AIAction {

	
	public static int animID_CowerAnim = Animator.StringToHash("CowerAnim");
	
	/// <summary>
	/// Static, so all cower actions share one counter, and successive activations across enemies
	/// cycle the animation value 1, 2, 0, 1 and so on.
	/// </summary>
	private static int cowerAnim = 0;
	private bool cowerActivated = false;

	public AIAction_Cower()
	{
	}

	public override void InitialiseAction()
	{
		base.InitialiseAction();
		
		InitUnsetAlertResponse( 0 );
	}
	
	//*** Action Interface Stuff ***
	
	public override string ActionName ()
	{
		return "AIAction_Cower";
	}
	
	public override string ActionTokenName ()
	{
		return "cower";
	}
	
	protected override int EvaluateWeight () {
		
		if( cowerActivated )
			return (int)ActionWeights.COWER;
			
		return 0;
	}
	
	void ActivateCower()
	{
		if( cowerActivated == false )
		{
			cowerAnim += 1;
			cowerActivated = true;
			
			ownerBrain.SetMovementMode( AIAction_MoveTo.MovementMode.Cower );
			ownerBrain.ownerAnim.SetFloat( animID_CowerAnim, cowerAnim % 3 );
		}
	}
	
	public override bool ActionProcessHit ( HitInfo hitInfo )
	{
		ActivateCower();
		return false;
	}
	
	public override void Message_AlertMe( AIAlerter alerter )
	{
		if( alerter.alertLevel < alertResponse )
			return;
		
		ActivateCower();
	}

	public override void BrainUpdate ()
	{
		// Unlike Message_AlertMe, this needs the level to exceed the response rather than equal
		// it. With the default response of 0, any positive global level triggers.
		if( MonoSingleton<AIAlertManager>.Instance.globalAlertLevel > alertResponse )
		{
			ActivateCower();
		}
	}
}
