/*
 * Handles an enemy's death reaction. Hits record how the enemy died (explosion, heavy shotgun
 * blast, forced removal) and post a music sting by damage type. Once the brain is dead and
 * okToDieReact is set, the action weighs DEATH. Its ALM_Death mode then calls GetDeathAnim, which
 * picks the animation value, sets deathTime and turns or ragdolls the body. InitialiseAction must
 * run after ownerBrain is assigned, because ALM_Death copies it in its constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using Fabric;

public class AIAction_Death : AIAction {
	
	public enum DeathAnims
	{
		FallBackA		= 1,
		FallBackB		= 2,
		FallKneesA		= 3,
		FallKneesB		= 4,
		Explosion		= 5,
		FallLedge		= 6,
	}
	
	public static int animID_Death = Animator.StringToHash( "Death" );
	public static int animID_DeadTrigger = Animator.StringToHash( "DeadTrigger" );
	public static int animID_BossDeadTrigger = Animator.StringToHash( "BossDeadTrigger" );
	
	public bool rotateToTrigger = false;
	public bool forceBossDeath = false;
	public bool hitByExplosion = false;
	private bool blasted = false;
	
	private HitInfo killedByHitInfo;
	
	public bool bForceRemove = false;
	
	public float forceDeath = -1.0f;
	public int extraDeath = -1;
	
	private static int deathAnim = 0;
	
	public string deathPrompt = string.Empty;
	
	public float deathTime = -1.0f;
	
	/// <summary>
	/// If this list is left empty, GetDeathAnim fills it with defaults on first use; a list set
	/// beforehand is used as it is.
	/// </summary>
	public List< int > deathAnims = new List< int >();

	public AIAction_Death()
	{
	}
	
	public override void InitialiseAction(){
		base.InitialiseAction();
		
		logicController.RegisterLogicMode((int)AIBrainManager.ActionModes.Death, new ALM_Death( this ));
		SetPrimaryLogicMode(AIBrainManager.ActionModes.Death);
	}

	protected override int EvaluateWeight ()
	{
		if( ownerBrain.isDead() == true && ownerBrain.okToDieReact )
			return (int)ActionWeights.DEATH;
		
		return 0;
	}
	
	//*** Action Interface Stuff ***
	
	public override string ActionName ()
	{
		return "AIAction_Death";
	}
	
	public override string ActionTokenName ()
	{
		return "death";
	}
	
	public override bool ActionProcessHit ( HitInfo hitInfo )
	{
		// Cleared on every hit, so only the killing hit decides an explosion death.
		hitByExplosion = false;
		
		// A hit of exactly 99999 damage marks a forced removal, which skips the explosion checks,
		// the music sting and, in ALM_Death, the death voice.
		bForceRemove = hitInfo.GetHitDamage() == 99999.0f;
		
		if( ownerBrain.isDead() )
		{
			ownerBrain.ownerAnim.InterruptMatchTarget(false);			
			killedByHitInfo = hitInfo;
			
			if( hitInfo.GetHitDamage() != 99999.0f )
			{
				// if we were killed by an explosion (grenade)
				if( hitInfo.damageType == HitInfo.DamageType.Explosion
					&& ownerBrain.okToShoot == true )
				{
					hitByExplosion = true;
				}
				
				blasted = false;
				if( ownerBrain.ownerChar != null && ownerBrain.ownerChar.healthComponent != null )
				{
					// Example: a 150-damage shotgun hit on an enemy with 100 max health counts as
					// blasted.
					blasted = (hitInfo.weaponType == WeaponDatabase.WeaponType.Shotgun) 
						&& hitInfo.GetHitDamage() > ownerBrain.ownerChar.healthComponent.MaxHealth; // killed with big damage shotgun
				}
				
				if( hitInfo.damageType == HitInfo.DamageType.HeadShot )
					EventManager.Instance.PostEvent( "Music/Stab_KillHeadshot" );
				else if( hitInfo.damageType == HitInfo.DamageType.CriticalHit )
					EventManager.Instance.PostEvent( "Music/Stab_KillCriticalHit" );
				else
					EventManager.Instance.PostEvent( "Music/Stab_KillNormal" );
				
			}
		}
		
		return false;
	}
	
	public void ShowDeathPrompt()
	{
		// Nothing is shown unless deathPrompt is a key in the cover point text dictionary; the
		// looked-up value goes through TextManager.Msg before display.
		if( MonoSingletonAuto<CoverPointManager>.Instance.coverpointTextDictionary.ContainsKey( deathPrompt ) )
		{
			string msg =  TextManager.Msg( MonoSingletonAuto<CoverPointManager>.Instance.coverpointTextDictionary[ deathPrompt ] );
			
			HUDManager.Show( "HUD_TextPrompt_CoverPoint", true, true );
			GameObject hudObj = HUDManager.GetHUDElementObject( "HUD_TextPrompt_CoverPoint" );
			if( hudObj )
			{
				HUD_3DTextBase hudBase = hudObj.GetComponent< HUD_3DTextBase >();
				if( hudBase )
				{
					hudBase.SetText( msg, true );
				}
			}
		
		}
	}
	
	public int GetDeathAnim()
	{
		if( rotateToTrigger )
			RotateToTrigger();
		
		if( deathAnims.Count == 0 )
		{
			if( hitByExplosion )
				deathAnims.Add( (int)DeathAnims.Explosion );
			else if( blasted && Random.Range(0,100) < 1000 )
				deathAnims.Add( (int)DeathAnims.Explosion );
			else
			{
				deathAnims.Add( (int)DeathAnims.FallBackA );
				deathAnims.Add( (int)DeathAnims.FallBackB );
				deathAnims.Add( (int)DeathAnims.FallKneesA );
				deathAnims.Add( (int)DeathAnims.FallKneesB );
			}
		}
		
		// deathAnim is static, so all death actions share the rotation. With the four defaults and
		// a counter of 5, index 1 gives FallBackB and the counter moves to 6.
		int deathAnimIndex = deathAnim % deathAnims.Count;

		deathAnim += 1;
		
		int toReturn = deathAnims[deathAnimIndex];
		
		// Only a negative deathTime is replaced, so the first call fixes it and a preset value of
		// 0 or more is kept for ALM_Death's fade.
		if( deathTime < 0 )
		{
			switch( (DeathAnims)toReturn )
			{
				case DeathAnims.FallLedge:
					RotateToTrigger();
					deathTime = 3.0f;
					break;
					
				case DeathAnims.Explosion:
					deathTime = 3.0f;
					
					// A blasted body faces vFireAtPos. Otherwise it calls DoRagdollExplosion with
					// the attacker's position when the brain can ragdoll, or turns to face the
					// attacker.
					if( blasted == false )
					{
						if( ownerBrain.hasRagdollAbility )
							DoRagdollExplosionDeath();
						else
							RotateToHitPoint();
					}
					else
					{
						RotateToPlayer();
					}
					
					ownerBrain.normaliseCalcFrom = AIBrain.NormalisedCalc.FromFeet;
					break;
					
				default:
					deathTime = 1.5f;
					break;
			}
		}
		
		return toReturn;
	}	
	
	void RotateToHitPoint()
	{
		Vector3 direction = killedByHitInfo.attackingObject.transform.position - ownerBrain.ownerChar.transform.position;
		direction.y = 0.0f;
		direction.Normalize();
		
		// Yaw comes from Atan2(x, z) with the vertical part removed, so an attacker along +X gives
		// 90 degrees. The debug lines only draw in the scene view.
		ownerBrain.ownerChar.transform.rotation = Quaternion.Euler( 0.0f, ( Mathf.Atan2( direction.x, direction.z ) * Mathf.Rad2Deg ), 0.0f );

		Debug.DrawLine( ownerBrain.ownerChar.transform.position, killedByHitInfo.hitPoint, Color.magenta );
		Debug.DrawLine( ownerBrain.ownerChar.transform.position, ownerBrain.ownerChar.transform.position + (direction * 20.0f), Color.yellow );
	}
	
	void RotateToTrigger()
	{
		// Copies the spawn node's rotation outright; this is used for ledge falls and when
		// rotateToTrigger is set.
		ownerBrain.ownerChar.transform.rotation = ownerBrain.spawnNode.transform.rotation;
	}
	
	void RotateToPlayer()
	{
		Vector3 direction = ownerBrain.vFireAtPos - ownerBrain.ownerChar.transform.position;
		direction.y = 0.0f;
		direction.Normalize();
	
		ownerBrain.ownerChar.transform.rotation = Quaternion.Euler( 0.0f, ( Mathf.Atan2( direction.x, direction.z ) * Mathf.Rad2Deg ), 0.0f );
	}
	
	private void DoRagdollExplosionDeath()
	{
		ownerBrain.DoRagdollExplosion(killedByHitInfo.attackingObject.transform.position, 750.0f, 100.0f, 5.0f);
	}
}
