/*
 * Death logic mode for AIAction_Death. Begin stops shooting, fires the matching death trigger,
 * applies the animation from GetDeathAnim, drops the weapon, plays a death voice and creates a
 * DeadAI alerter. Update then fades the body out over deathTime, or switches to Inactive early
 * when off screen. End asks the brain to remove the enemy once Begin has cached the controller.
 */
using UnityEngine;
using Fabric;

public class ALM_Death : AIActionLogicMode {
	
	private float fadeOutTime = 0.0f;
	private EnemyBaseController enemyController = null;
	private AIAction_Death ownerActionDeath = null;

	public ALM_Death( AIAction newOwnerAction )
	{
		ownerBrain = newOwnerAction.ownerBrain;
		ownerAction = newOwnerAction;
		// The cast requires the owner to be an AIAction_Death; any other action type throws
		// InvalidCastException here.
		ownerActionDeath = (AIAction_Death)ownerAction;
	}	
	
	public override void Begin( int prevMode )
	{
		if(enemyController == null)
			enemyController = ownerBrain.GetComponent<EnemyBaseController>();
		
		enemyController.SignalActionSceneOnDeath();
		ownerActionDeath.ShowDeathPrompt();
		
		ownerBrain.okToShoot = false;
		
		if( ownerBrain.enemyType == AIBrain.EnemyType.Boss )
		{
			// A boss only plays its boss death and completes its boss element when the raid boss
			// bar reports dead; otherwise it takes the normal dead trigger.
			if( HUD_HealthBarRaidBoss.IsDead() == true )
			{
				ownerBrain.ownerAnim.SetTrigger( AIAction_Death.animID_BossDeadTrigger );
				ActionElement.OnBossElementComplete( ownerBrain.spawnNode.gameObject );
			}
			else
			{
				ownerBrain.ownerAnim.SetTrigger( AIAction_Death.animID_DeadTrigger );
			}
		}
		
		else if( ownerActionDeath.forceBossDeath )
			ownerBrain.ownerAnim.SetTrigger( AIAction_Death.animID_BossDeadTrigger );
		else
			ownerBrain.ownerAnim.SetTrigger( AIAction_Death.animID_DeadTrigger );
		
			
		float whichAnim = ownerActionDeath.GetDeathAnim();
		ownerBrain.ownerAnim.SetFloat( AIAction_Death.animID_Death, whichAnim );
		
		ownerBrain.ownerChar.DetachWeapon();
		
		// GetDeathAnim has just set deathTime if it was negative, so this is the fade duration.
		fadeOutTime = ownerActionDeath.deathTime;
		
		// Force-removed enemies die silently.
		if( !ownerActionDeath.bForceRemove )
		{
			switch( ownerBrain.enemyType )
			{
				case AIBrain.EnemyType.Boss:
					if( HUD_HealthBarRaidBoss.IsDead() == false )
						EventManager.Instance.PostEvent( "NSV/Boss_Takehit", ownerBrain.gameObject );
					else
						EventManager.Instance.PostEvent( "NSV/Boss_Die", ownerBrain.gameObject );
					break;
				case AIBrain.EnemyType.TankCop:
				case AIBrain.EnemyType.TankCrew:
					EventManager.Instance.PostEvent( "NSV/Boss_Die", ownerBrain.gameObject );
					break;
				case AIBrain.EnemyType.CivilianFemale:
					EventManager.Instance.PostEvent( "NSV/Civilian_Female_Die", ownerBrain.gameObject );
					break;
				case AIBrain.EnemyType.CivilianMale:
					EventManager.Instance.PostEvent( "NSV/Civilian_Male_Die", ownerBrain.gameObject );
					break;
				case AIBrain.EnemyType.Grunt:
				default:
					EventManager.Instance.PostEvent( "NSV/NME_Die", ownerBrain.gameObject );
					break;
			}
		}
		
		MonoSingleton<AIAlertManager>.Instance.CreateNewAlerter( "DeadAI",	// tag, so others can't re-use it
                                                       		ownerBrain.transform.position,					// position
                                                       		AIAlerter.AlertType.ALL,
                                                       		20.0f,											// radius in CMs
                                                       		10.0f,											// duration in seconds
                                                       		50 );
	}
	
	public override void Update()
	{
		if( !ownerActionDeath.hitByExplosion )
		{
			// A missing spawn node also ends the mode. Explosion deaths pass a much larger second
			// margin to isOffScreen than normal deaths do.
			if( ownerBrain.isOffScreen(0.1f, 0.1f) || ownerBrain.spawnNode == null )
			{
				ownerAction.LogicController().SetLogicMode( (int)AIBrainManager.ActionModes.Inactive );
				return;	// quit this update early
			}
		}
		else
		{
			if( ownerBrain.isOffScreen( 0.1f, 100.0f ) || ownerBrain.spawnNode == null )
			{
				ownerAction.LogicController().SetLogicMode( (int)AIBrainManager.ActionModes.Inactive );
				return;	// quit this update early
			}
		}
		
		ownerBrain.ownerChar.healthComponent.ClearHealthBar();
		
		if( fadeOutTime > 0.0f )
		{
			fadeOutTime -= Time.deltaTime; 
			
			if( fadeOutTime <= 0.0f )
			{
				ownerAction.LogicController().SetLogicMode( (int)AIBrainManager.ActionModes.Inactive );
			}
			else if( fadeOutTime < 1.0f )
			{
				// This flickers the body during the last second. At 0.5 s left the threshold is 0
				// and sin(40) ≈ 0.74, so the body shows. At 0.25 s the threshold is 0.5 and
				// sin(80) ≈ -0.99, so it hides. As the threshold rises toward 1, the body is
				// hidden more of the time.
				ownerBrain.SetRender( Mathf.Sin( 20.0f / fadeOutTime ) > ( 1.0f - fadeOutTime * 2.0f ), false );
			}
		}
	}
	
	public override void End( int nextMode )
	{
		// Only Begin sets enemyController, so leaving the mode before it began does not remove the
		// enemy.
		if( enemyController )
		{
			ownerBrain.HandleRemoval(false);
		}
	}
}
