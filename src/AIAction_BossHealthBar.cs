/*
 * Drives the raid boss HUD bar for its owner. The first evaluation that finds a health component
 * shows the bar, sets its maximum and moves the per-enemy bar out of view. Each later hit either
 * refreshes the bar or hides it once the brain reports death.
 */
using UnityEngine;

public class AIAction_BossHealthBar : AIAction {
	
	protected bool hasSetupHealthBar = false;
	
	public AIAction_BossHealthBar()
	{
	}	
	
	public override void InitialiseAction(){
		base.InitialiseAction();
		
		hasSetupHealthBar = false;
	}
	
	protected override int EvaluateWeight () {
		// Setup is retried on every evaluation until the owner has a health component; after that
		// the flag stops it repeating.
		if( hasSetupHealthBar == false )
			SetUpHealthBar ();
		return 999;
	}
	
	void SetUpHealthBar()
	{
		if( ownerBrain != null && ownerBrain.ownerChar != null && ownerBrain.ownerChar.healthComponent != null )
		{
			HUDManager.Show( "HUD_BossDamage", true, true );
			HUD_HealthBarRaidBoss.SetMaxHealth( ownerBrain.ownerChar.healthComponent.MaxHealth, true );
			hasSetupHealthBar = true;
			
			// move the enemy health bar far off screen
			HUD_3DHUDWorldPositioner[] positioners = ownerBrain.ownerChar.healthComponent.EnemyHealthBar.GetComponentsInChildren< HUD_3DHUDWorldPositioner>( true );
			if( positioners != null && positioners.Length > 0 && positioners[0] != null )
			{
				// Only the first positioner found is moved, by pushing its screen adjustment 10000
				// down; the bar itself stays active.
				positioners[0].screenPosAdjust = new Vector3( 0.0f, -10000.0f, 0.0f );
			}
		}
	}
	
	void UpdateHealthBar(){
		HUD_HealthBarRaidBoss.SetHealth( Mathf.Max( ownerBrain.ownerChar.healthComponent.health, 0.0f ) );
	}
	
	public override bool ActionProcessHit( HitInfo hitInfo )
	{
		if( ownerBrain.isDead() == true ){
			HUDManager.Hide( "HUD_BossDamage" );
		}else{
			UpdateHealthBar();
		}
		
		return false;
	}
	
	public override string ActionName ()
	{
		return "AIAction_BossHealthBar";
	}
	
	public override string ActionTokenName ()
	{
		return "bosshealthbar";
	}
}
