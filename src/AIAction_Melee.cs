/*
 * Runs an enemy melee attack. It picks a spawn or pop-up entry animation, counts down a random
 * delay before raising the Aim flag that starts a strike, and lands the hit on the player when the
 * animation sends event 1004. Each awake update keeps the AI rendered, places it once from its
 * positioning bone, and shows a fire warning while it is in any of the three attack states. After
 * event 1006 it also turns the AI toward the player during the spawn state. A sting audio event
 * starts in LateInit, and its end event is posted once the player or this AI dies.
 */
using UnityEngine;

// Melee attacks, handle the 1st strike and the possibility for a second back strike using key frames to trigger how the chance is performed.
public class AIAction_Melee : AIAction {
	public	float		delayMin = 0.5f;
	public	float		delayMax = 1.5f;
	
	/// <summary>
	/// Seconds left before Aim is raised. It stays 0, which leaves the countdown idle, until
	/// LateInit draws a value.
	/// </summary>
	protected	float		strikeDelay = 0f;
	
	public	int 		strikeChance = 30;
	
	protected	static int 	animVAR_SecondStrike = Animator.StringToHash("SecondStrike");
	public static int		animID_SpawnTrigger = Animator.StringToHash("SpawnTrigger");
	public static int		animID_SpawnTriggerPopUp = Animator.StringToHash("SpawnTriggerPopUp");
	protected static int	spawnAnimID = Animator.StringToHash("SpawnAnim");
	static int				animState_SpawnAnim = Animator.StringToHash("Base Layer.SpawnAnim");
	
	public static int	animState_AttackStart = Animator.StringToHash("Base Layer.MeleeAttackStart");
	public static int	animState_AttackEnd = Animator.StringToHash("Base Layer.MeleeAttackEnd");
	public static int	animState_Attack2ndStrike = Animator.StringToHash("Base Layer.MeleeAttack2ndStrike");
	
	public static int	animID_Aim = Animator.StringToHash("Aim");
	
	public	bool 		useFaceToTarget = true;
	public	float		faceRate = 0.35f;
	
	private bool faceToTarget = false;
	
	private bool	introFirstFrame;
	
	protected virtual void ResetStrikeDelay() {
		strikeDelay = Random.Range(delayMin, delayMax);
	}
	
	bool InAttack() {
		return (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_AttackStart ||
			ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_AttackEnd ||
			ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Attack2ndStrike
		);
	}
	
	public override void InitialiseAction() {
		base.InitialiseAction();
		
		introFirstFrame = true;
		
		ownerBrain.okToShoot = true;
		ownerBrain.okToHitReact = false;
		ownerBrain.okToDieReact = true;
		
		// Integer Random.Range excludes 100, so it draws 0 to 99. With strikeChance 30 the second
		// strike is enabled about 30% of the time.
		ownerBrain.ownerAnim.SetBool(animVAR_SecondStrike, (Random.Range(0, 100) < strikeChance) );
		
		EnemyBaseSpawn espawn = ownerBrain.ownerChar.spawnNode as EnemyBaseSpawn;
		if (espawn != null && espawn.sendMessageOnCompleteHACK) {
			espawn.sendMessageOnCompleteHACK = false;
		}
	}
	
	protected bool stingPlaying = false;
	protected int		hitnum = 0;
	
	public override void LateInit() {			// first update after initialised
		ResetStrikeDelay();
		ownerBrain.spawnNode.respawnCount = 0f;

		// start the music !
		stingPlaying = true;
		Fabric.EventManager.Instance.PostEvent("Hud/MeleeAttack", ownerBrain.gameObject);
	}
	
	protected virtual void CheckForStingMusicEnd() {
		if (stingPlaying) {
			bool shouldEnd = false;
			
			if (EnemyManager.GetMainPlayer() != null && EnemyManager.GetMainPlayer().IsInDeadMode()) {
				shouldEnd = true;
			}
			
			if (ownerBrain.isDead()) {
				shouldEnd = true;
			}

			if (shouldEnd) {
				Fabric.EventManager.Instance.PostEvent("Hud/MeleeAttackEnd", ownerBrain.gameObject);
				stingPlaying = false;
			}
		}
	}
	
	/// <summary>
	/// Returns -1 to drop the action once the player is in dead mode, clearing Aim first so no
	/// further strike starts. Otherwise it returns the fixed weight 999.
	/// </summary>
	protected override int EvaluateWeight() {
		CheckForStingMusicEnd();
		
		if (EnemyManager.GetMainPlayer() != null && EnemyManager.GetMainPlayer().IsInDeadMode()) {
			ownerBrain.ownerAnim.SetBool(AIAction_Fire.animID_Aim, false);
			return -1;
		}
		
		return 999;
	}
	
	public override void BrainAwakeUpdate() {
		ownerBrain.SetRender(true, false);
		
		if (introFirstFrame) {
			SetInitialPosition();
		}
		
		if ( strikeDelay > 0f )
		{
			strikeDelay -= Time.deltaTime;
			
			// This runs only when the countdown crosses below zero. Raising Aim starts a strike,
			// and a fresh delay is drawn, so Aim is raised again after each new delay.
			if ( strikeDelay < 0f )
			{
				ownerBrain.ownerAnim.SetBool(AIAction_Fire.animID_Aim, true);
				
				ResetStrikeDelay();
			}
		}
		
		if ( InAttack() ) {
			ownerBrain.ActivateFireWarning();
		}
		
		if ( faceToTarget )
		{
			// only do this on the spawn animation
			if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_SpawnAnim) {
				float rtd = 0f;
				if (EnemyManager.GetMainPlayer()) {
					ownerBrain.ownerChar.RotateTowardsDest(faceRate, EnemyManager.GetMainPlayer().transform.position, out rtd);
				}
			}
		}
	}

	protected virtual void SetInitialPosition() {
		ownerBrain.SetInitialPositionFromPositioningBone();
		introFirstFrame = false;
	}
	
	public override string ActionName() {
		return "AIAction_Melee";
	}
	
	public override string ActionTokenName() {   // for the battle log
		return "melee";
	}
	
	public override string ActionStatus() {    // for the setup status
		return BasicStatus() + 
			string.Format("delay {0:0.0}", strikeDelay);
	}
	
	// preset setup
	public float spawnAnim = -1f;
    public override void PostWeaponAdd() {
        SetupIntroAnim();
    }
	
	/// <summary>
	/// A negative spawnAnim, such as the default -1, fires the pop-up trigger, while zero or more
	/// fires the normal spawn trigger. The value is also written to the SpawnAnim float.
	/// </summary>
	protected virtual void SetupIntroAnim() {
		if ( spawnAnim < 0f ) {
			ownerBrain.ownerAnim.SetTrigger(animID_SpawnTriggerPopUp);
		} else {
			ownerBrain.ownerAnim.SetTrigger(animID_SpawnTrigger);
		}
		
		ownerBrain.ownerAnim.SetFloat(spawnAnimID, spawnAnim);
	}
	
	public override void OnAnimEvent_AIBrainHandler(int i) {
		if ( i == 1004 )	// sync attack position
		{
			if (ownerBrain != null && ownerBrain.ownerChar != null && ownerBrain.ownerChar.spawnNode != null && ownerBrain.ownerAnim != null) {
				// Snaps the character onto its spawn node and rerolls the second strike for the
				// next attack.
				ownerBrain.ownerChar.transform.position = ownerBrain.ownerChar.spawnNode.transform.position;
				
				ownerBrain.ownerAnim.SetBool(animVAR_SecondStrike, (Random.Range(0, 100) < strikeChance) );
				
				EnemyBaseController ebc = ownerBrain.ownerChar as EnemyBaseController;
				// Without an EnemyBaseController, no hit is sent and Aim stays raised.
				if (ebc == null) {
					return;
				}
				HitInfo hi= new HitInfo();
				if (hi != null && ebc != null && ebc.weaponProjectile[0] != null) {
					hi.ignoreHit = false;
					hi.ownerWeaponID = ebc.weaponProjectile[0].WeaponDBInstance.externalID;
					hi.damageType = HitInfo.DamageType.Melee;
					hi.attackDamageHandler=ebc.weaponProjectile[0].attackDamageHandler;
					// hitnum is post-incremented, so the first hit passes 0 to UpdateConditions
					// and the second passes 1.
					hi.attackDamageHandler.UpdateConditions ( hitnum++ );
					
					Player player = EnemyManager.GetMainPlayer();
					if (player != null) {
						hi.hitPoint = player.GetHeadPos();
						hi.receiverDamageHandler = player.damageHandlerRef;
						player.SendMessage("Hit", hi, SendMessageOptions.DontRequireReceiver );
					}
				}
				
				// Clearing Aim here lets the strike countdown raise it again for the next attack.
				ownerBrain.ownerAnim.SetBool(AIAction_Fire.animID_Aim, false);

			}
		}
		else if ( i == 1006 ) // initiate turning towards player
		{	
			// Event 1006 also allows hit reactions, which InitialiseAction had turned off.
			ownerBrain.okToHitReact = true;
			if ( useFaceToTarget )
			{
				faceToTarget = true;
			}
		}
	}
}
