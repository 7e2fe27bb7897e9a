/// <summary>
/// AIAction_Fire.
/// 
/// Standand fire action.  The entity shoots at the player until a certain amount of shots have been fired.
/// </summary>
using UnityEngine;

public class AIAction_Fire : AIAction
{
	public int clipsToFire = 2;								//The number of clips to fire before stopping.
	public int shootCount = (int)(ShotsToFire.FIREFOREVER);	//The number of shots to fire before stopping (set in inspector if needed).
	
	public bool aimAdjust = true;                           //Adjust the aim towards the player
	public bool forceFace = false;                          //Always face the player
	public bool alwaysAim = false;                          //Always aiming at the player (even if not firing).
	public bool offscreenForceAim = false;					//If the player hasn't been seen, then use forced aiming at the off screen player.
	
	public enum ShotsToFire												//The different presets for the number of shots to fire before stopping.
	{
		FIREFOREVER = 99999,
	};

	private bool isRPGWeapon;
	
	public bool resetShotsOnNextPath = false;               //Allows fire shot count to be reset at the next path action - i.e. after a cover change.
	public bool resetShotsOnExit = false;					//Allows the number of shots fired so far to be reset on exit.
	
	public bool fireStandCheck = false;						//Checks that the AI is standing to fire
	
	public int currentAmmo = 0;
	[HideInInspector]
	public int shotsFired = 0;
	public float currentFireTime = 0.0f;					//Tracks for how long the AI brain has been firing
	public float fireTime = 3600.0f;						//The maximum amount of time to fire for.
	
	public EnemyBaseController enemyController;

	protected float trackWeight = 1.0f;
	protected float trackWeightTarget = 1.0f;

	public float accuracyOffset = 1;                        //How accurately the enemy fires: the higher the number the more random the shooting positions get.
	public Vector3 vTargetAccuracyOffset = Vector3.zero;    //The target shooting position offset: generated randomly
	private Vector3 vTargetAccuracyTracker = Vector3.zero;

	public bool aimAccuracyTrack = true;					//Determines whether the aiming adjusts a lot when spamming fire commands
	
	public bool globalAlert = true;							//Will fire on the globalAlert level
	
	[HideInInspector]
	public AnimatorStateInfo reloadRequestState;
	[HideInInspector]
	public AnimatorStateInfo reloadState;
	private float reloadDelay;

	private bool firstAwake = true;

	public int fireNode = -1;                               //Determines at what move-to node the AI should start firing.
	
	public float aggression = 1.0f;                         //At 0-1 most aggressive value, determines delay, reload etc

	public float burstAggression = -1.0f;                   //Determines the amount of the burst to fire.

	public float tauntReload = -1.0f;                       //Probability of taunting rather than reloading
	
	// Animation required stuffs
	public static int animID_Aim = Animator.StringToHash("Aim");
	public static int animID_Ammo = Animator.StringToHash("Ammo");
	public static int animID_Taunt = Animator.StringToHash("Taunt");
	public static int animID_CrouchFire = Animator.StringToHash("CrouchFire");
	
	public static int animID_ReloadTrigger = Animator.StringToHash("ReloadTrigger");
	public static int animID_TauntTrigger = Animator.StringToHash("TauntTrigger");
	
	protected static int animVAR_Curve_AimWeight = Animator.StringToHash("CurveAimWeight");
	
	// animation states hashes for this AI type
	public static int animState_Fire = Animator.StringToHash("Base Layer.Fire");              // name referenced for weapon warning
	public static int animState_Throw = Animator.StringToHash("Base Layer.Throw");
	public static int animState_Reload = Animator.StringToHash("Base Layer.Reload");
	public static int animState_Taunt = Animator.StringToHash("Base Layer.Taunt");
	public static int animState_Summon = Animator.StringToHash("Base Layer.Summon");
	public static int animState_EnterFireShield = Animator.StringToHash("Base Layer.EnterFireShield");
	public static int animState_FireB = Animator.StringToHash("Base Layer.FireB");
	public static int animState_ReloadB = Animator.StringToHash("Base Layer.ReloadB");
	public static int animState_SpawnAnim = Animator.StringToHash("Base Layer.SpawnAnim");
	public static int animState_SprintStop = Animator.StringToHash("Base Layer.SprintStop");
	
	
	public float crouchFire = 0.0f;						// ratio contribution to Crouching animations
	private bool crouching;
	private float crouchFireAnimVal;

	public float forwardOffset = 0.0f;				//Offset relative to the player transform forward for the cursor.
	public float aimRPGHeightOffset = 0.0f;			//Height offset for RPG weapons.
	public bool ignoreDistOnInnaccuracy = false;	//Ignores the distance adjustment when determining innaccuracy offsets.
	
	protected bool addedWeaponCallbacks = false;
	protected bool initialWeaponReload;
	protected float aggInitialFireDelay = 0.0f;		// initial fire delay based on aggression;
	private bool offScreenAimUpdate = false;
	private bool hasBeenOnScreen = false;

	private bool activateFireWarning = true;
	
	protected virtual void InitialiseOnAggression(float normalisedAggression)
	{
		enemyController.aggression = normalisedAggression = 1.0f; //fudge for legend revealing bug
		aggression = enemyController.aggression;
		
		aggression = Mathf.Clamp(aggression, 0.1f, 1.0f);
		aggInitialFireDelay = 0.5f + Mathf.Lerp(0.5f, 0.0f, aggression) + Random.Range(0.0f, 0.5f);
	}

	public override void InitialiseAction ()
	{
		base.InitialiseAction ();
		
		logicController.RegisterLogicMode((int)AIBrainManager.ActionModes.Fire, new ALM_Fire(this));
		
		SetPrimaryLogicMode(AIBrainManager.ActionModes.Fire);
		
		enemyController = ownerBrain.GetComponent<EnemyBaseController>();
		InitUnsetAlertResponse(0);
		
		initialWeaponReload = false;
		firstAwake = true;

	}
	
	public override void LateInit ()
	{
		crouching = UnityEngine.Random.Range(0f,1f) < crouchFire;
		InitialiseOnAggression(aggression);
		firstAwake = true;
	}
	
	public override void Message_LocationReached (bool lastNode)
	{
		// update the initial shoot count
		if (ownerBrain != null && ownerBrain.ownerChar != null && ownerBrain.ownerChar.weaponProjectile != null && ownerBrain.ownerChar.weaponProjectile.Length > 0 && ownerBrain.ownerChar.weaponProjectile[0])
		{
			shootCount = clipsToFire * ownerBrain.ownerChar.weaponProjectile[0].GetClipCapacity();
			//-1 clip size equals infinite bullets
			if (shootCount < 0)
				shootCount = (int)(ShotsToFire.FIREFOREVER);
			if (resetShotsOnNextPath)
				shotsFired = 0;
		}
		return;
	}
	
	public bool inReload()
	{
		return ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Reload
			|| ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_Reload
			|| ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_ReloadB
			|| ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_ReloadB
			|| ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Taunt
			|| ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_Taunt
			|| ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Summon
			|| ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_Summon;
	}
	
	public bool inSpawn()
	{
		return ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_SpawnAnim;
	}

	public bool inStop()
	{
		return ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == AIAction_MoveTo.sprintStopState;
	}

	public bool inDraw()
	{
		return ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_EnterFireShield;
	}

	public bool inFire()
	{
		return ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Fire || ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Throw;
	}

	public bool OKToFirePathCheck()
	{
		return (ownerBrain.moveToPointIndex >= fireNode);
	}

	public bool OKToFireMoveToProximityCheck()
	{
		Vector3 vStandDelta = ownerBrain.vStandPos - ownerBrain.ownerObject.transform.position;
		vStandDelta.y = 0.0f;
		return vStandDelta.sqrMagnitude < 2.0f;
	}

	public bool OKToFireAnimCheck()
	{
		if(ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_SprintStop)
		{
			return ownerBrain.ownerAnim.GetFloat(animVAR_Curve_AimWeight) < 0.2f;
		}
		return true;
	}
	
	private bool OKToFireCameraCheck()
	{
		// we should really make this pre-evaluation (because changing the animator state has a delayed effect it would be better to do this check much earlier).
		if(!ownerBrain.isOnScreen(0f,0f))
		{
			enemyController.shotsToFire = 0;

			if(offscreenForceAim && ownerBrain)
			{
				offScreenAimUpdate = !(hasBeenOnScreen);
			}
			return false;
		}
		
		hasBeenOnScreen = true;
		offScreenAimUpdate = false;
		
		if (CameraManager.GetCameraMode() == CameraManager.CameraMode.MoveToCoverPoint)
		{
			enemyController.shotsToFire = 0;
			
			if(offscreenForceAim)
			{
				offScreenAimUpdate = true;
			}
			
			return false;
		}
		
		return true;
	}
	
	protected virtual int GetFireWeight()
	{
		return (int)ActionWeights.FIRE;
	}
	
	protected override int EvaluateWeight()
	{
		// cache weapon projectile
		if(!addedWeaponCallbacks && ownerBrain.ownerChar.weaponProjectile!=null)
			RegisterWeaponFireCallbacks();


		
		if (!OKToFireCameraCheck())
		{
			trackWeightTarget = trackWeight = 1.0f;
			return (int)(ActionWeights.NEVER);
		}
		
		if (!OKToFirePathCheck())
			return (int)(ActionWeights.NEVER);
		
		if(fireStandCheck)
		{
			if(OKToFireMoveToProximityCheck() == false)
				return (int)(ActionWeights.NEVER);
		}

		// reasons to stop fireing
		if (shotsFired >= shootCount || currentFireTime > fireTime)
		{
			ownerBrain.ownerAnim.SetBool(animID_Aim, false);
			return (int)(ActionWeights.NEVER);
		}
		
		// check whether we should fire
		if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Fire
		    || ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Reload
		    || ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_FireB
		    || ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_ReloadB
		    || ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Taunt
		    || ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Summon
		    || ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Throw
			|| ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_SprintStop
		    || ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_EnterFireShield)
		{
			if (ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == 0
			    || ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_Fire
			    || ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_Reload
			    || ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_FireB
			    || ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_ReloadB
			    || ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_Taunt
			    || ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_Summon
			    || ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_Throw
			    || ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_SprintStop
			    || ownerBrain.ownerAnim.GetNextAnimatorStateInfo(0).nameHash == animState_EnterFireShield)
			{
				ownerBrain.ownerAnim.SetBool(animID_Aim, true);
				return GetFireWeight();
			}
		}
		
		return (int)(ActionWeights.NEVER);
	}
	
	public override void BrainActiveUpdate ()
	{
		currentFireTime += Time.deltaTime;
		// Accumulate in animation
		crouchFireAnimVal = Mathf.Lerp(crouchFireAnimVal,crouching?1.0f:0.0f,0.2f);
		ownerBrain.ownerAnim.SetFloat(animID_CrouchFire, crouchFireAnimVal);
	}
	
	private void AmmoDepleted()
	{
		if (enemyController != null)
			enemyController.StopFireDeterminisitic();
		
		if (ownerBrain != null && ownerBrain.ownerAnim != null)
			reloadRequestState = ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0);
		reloadState = reloadRequestState;
		reloadDelay = 0.75f;
	}
	
	public override void BrainAwakeUpdate ()
	{
		if (enemyController == null 
		    || enemyController.weaponProjectile == null
		    || enemyController.weaponProjectile[0] == null
		    || ownerBrain == null
		    || ownerBrain.ownerChar == null
		    || ownerBrain.ownerChar.weaponProjectile == null)
			return;
		
		if (inReload())
			enemyController.StopFireDeterminisitic();

		if (firstAwake)
		{
			firstAwake = false;
			if (!initialWeaponReload && enemyController.weaponProjectile != null && enemyController.weaponProjectile[0] != null)
			{
				enemyController.ReloadWeaponsForcedInstant();
				currentAmmo = ownerBrain.ownerChar.weaponProjectile[0].GetCurrentClipAmmo();
				initialWeaponReload = true;
			}
			
			// start the fire
			if (enemyController.weaponProjectile != null && enemyController.weaponProjectile[0] != null)
				enemyController.StartFireDeterminisitic(aggInitialFireDelay);
		}
		
		// update threat if the character is using the RPG weapon
		for(int i=0;i<2;i++)
		{
			if(ownerBrain.ownerEnemyController.weaponProjectile[i] != null
			   && ownerBrain.ownerEnemyController.weaponProjectile[i].forceDisabled == false)
			{
				
				isRPGWeapon = (ownerBrain.ownerChar.weaponProjectile[i].GetAmmoType() == WeaponDatabase.AmmoType.RPG);
				
				if(isRPGWeapon)
				{
					ownerBrain.threat = Mathf.Max(ownerBrain.threat,5.0f);
				}
				break;
			}
		}
		
		// update ammo count
		if (ownerBrain.ownerChar.weaponProjectile != null && ownerBrain.ownerChar.weaponProjectile[0] != null)
			currentAmmo = ownerBrain.ownerChar.weaponProjectile[0].GetCurrentClipAmmo();
		
		// adjust the ammo anim variable
		ownerBrain.ownerAnim.SetInteger(animID_Ammo, currentAmmo);
		
		if (currentAmmo <= 0)
		{
			if (inReload())
			{
				// let's not hook up hit reactions while we're reloading
				if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
				{
					//reset ammo after reload
					enemyController.ReloadWeapons(1.5f);
					currentAmmo = ownerBrain.ownerChar.weaponProjectile[0].GetCurrentClipAmmo();
					reloadDelay = 0.75f;
					ownerBrain.okToHitReact = true;
				}
			}
			else if (reloadDelay > 0)
			{
				reloadDelay -= Time.deltaTime;
				
				if (reloadDelay <= 0)
				{
					if (ownerBrain.ownerAnim != null)
					{
						if (Random.Range(0.0f, 1.0f) < tauntReload)
							ownerBrain.ownerAnim.SetTrigger(animID_TauntTrigger);
						else
						{
							ownerBrain.ownerAnim.SetTrigger(animID_ReloadTrigger);
							
							string reloadEvent = ownerBrain.ownerChar.weaponProjectile[0].AudioReload();
							if (reloadEvent!=null && reloadEvent!=string.Empty)
								Fabric.EventManager.Instance.PostEvent(reloadEvent, ownerBrain.gameObject);
						}
					}
					ownerBrain.okToHitReact = false;
				}
			}
		}
	}
	
	public override string ActionName()
	{
		return "AIAction_Fire";
	}
	
	public override string ActionTokenName()
	{
		return "fire";
	}
	
	public override string ActionStatus()
	{
		string statusString = base.ActionStatus();
		statusString += string.Format(" Weight {0:0.0}/{1:0.0} Agg{2} Ammo {3} Burst{4} Alert{5}", trackWeight, trackWeightTarget, aggression, currentAmmo, enemyController.shotsToFire, alertResponse);
		if (shootCount != (int)(ShotsToFire.FIREFOREVER))
			statusString += string.Format(" Shots{0}/{1}", shotsFired, shootCount);
		else
			statusString += "FIRE FOREVER";
		if (fireTime < 3600)
			statusString += string.Format(" Time{0:0.0}/{1:0.0}", currentFireTime, fireTime);	
		return statusString;
	}
		
	protected void WeaponFiredCallback_Brain(int numberShotsFired)
	{
		// adjust accuracy: wherever possible
		if(aimAccuracyTrack)
		{
			vTargetAccuracyTracker = Vector3.Lerp(
					vTargetAccuracyTracker,
					vTargetAccuracyOffset,
					0.1f);

			if((vTargetAccuracyTracker - vTargetAccuracyOffset).sqrMagnitude < 0.1f)
				vTargetAccuracyOffset = Random.onUnitSphere * accuracyOffset;	
		}
		else
		{
			vTargetAccuracyTracker = vTargetAccuracyOffset = Random.onUnitSphere * accuracyOffset;
		}

		if(isRPGWeapon && EnemyManager.GetMainPlayer())
		{
			Transform playerTransform = EnemyManager.GetMainPlayer().transform;
			
			Vector3 targetDir = playerTransform.position - ownerBrain.transform.position;
			targetDir.y = 0.0f;
			targetDir.Normalize();
			
			Vector3 targetDirRelative = new Vector3(targetDir.z, targetDir.y, -targetDir.x);

			vTargetAccuracyOffset = (Random.Range(-1.0f,1.0f)) * targetDirRelative;
			vTargetAccuracyOffset += (Random.Range(0.0f,-1.0f)) * targetDir;

			vTargetAccuracyOffset.y = 0.0f;
			vTargetAccuracyOffset.Normalize();
			vTargetAccuracyOffset *= accuracyOffset;
			vTargetAccuracyOffset.y = Random.Range(0.0f,aimRPGHeightOffset);

			vTargetAccuracyTracker = vTargetAccuracyOffset;

		}

		// increase the number of shots fired
		shotsFired += numberShotsFired;
		
		// update the weapon ammo
		currentAmmo = ownerBrain.ownerChar.weaponProjectile[0].GetCurrentClipAmmo() - numberShotsFired;
		if (currentAmmo <= 0)
		{
			// ammo depleted
			AmmoDepleted();
		}
	}
	
	protected virtual void RegisterWeaponFireCallbacks()
	{
		if(ownerBrain.ownerChar.weaponProjectile[0])
		{
			ownerBrain.ownerChar.weaponProjectile[0].onFireEvent += WeaponFiredCallback_Brain;
			addedWeaponCallbacks = true; 
		}

		if(ownerBrain.ownerChar.weaponProjectile[1])
		{
			ownerBrain.ownerChar.weaponProjectile[1].onFireEvent += WeaponFiredCallback_Brain;
			addedWeaponCallbacks = true; 
		}
		
		if(burstAggression>0.0f)
		{
			enemyController.burstCountAI = (int)(ownerBrain.ownerChar.weaponProjectile[0].GetClipCapacity() * burstAggression);
		}
	}

	public	Vector3 vAimAt = Vector3.zero;
	
	public void AimToTarget()
	{
		if(isRPGWeapon)
			vAimAt = AIBrainManager.vPlayerPos_Base + (EnemyManager.GetMainPlayer().transform.forward * forwardOffset);
		else 
		{
			Vector3 lookAt = AIBrainManager.vPlayerPos_Target;
			
			if(AIBrainManager.bPlayerTargetFirstPerson==false)
			{
				lookAt.x = AIBrainManager.vPlayerPos_Base.x;
				lookAt.z = AIBrainManager.vPlayerPos_Base.z;
			}
			
			Vector3 aimAtToLookAt = lookAt - ownerBrain.vFireAtPos;
			if(aimAtToLookAt.sqrMagnitude > 0.01f)
			{
				if(aimAtToLookAt.y < 0.0f)
				{
					ownerBrain.vFireAtPos = Vector3.Lerp(
						ownerBrain.vFireAtPos,
						lookAt,
						0.1f);
				}
				else
				{
					ownerBrain.vFireAtPos = lookAt;
				}
			}
			
			vAimAt = ownerBrain.vFireAtPos + (EnemyManager.GetMainPlayer().transform.forward * forwardOffset);
		}
		
		// adjust towards the player if we're inside a certain range: or else it looks ridiculous
		float minRangeOffset = 5.0f;
		float maxRangeOffset = 10.0f;
		
		Vector3 weaponToAimAt = vAimAt - ownerBrain.ownerChar.transform.position;
		
		if(ownerBrain.ownerChar.weaponProjectile!=null && ownerBrain.ownerChar.weaponProjectile[0] != null)
			weaponToAimAt = vAimAt - ownerBrain.ownerChar.weaponProjectile[0].transform.position;
		
		float normalisedOffset = 1.0f;
		
		float distanceToAimAt = weaponToAimAt.sqrMagnitude;
		if(distanceToAimAt < minRangeOffset*minRangeOffset)
		{
			normalisedOffset = 0.0f;
		}
		else if(distanceToAimAt < maxRangeOffset*maxRangeOffset)
		{ 
			normalisedOffset = Mathf.Clamp((weaponToAimAt.magnitude - minRangeOffset)/(maxRangeOffset - minRangeOffset),0.0f,1.0f);
		}
		
		if(ignoreDistOnInnaccuracy)
		{
			normalisedOffset = 1.0f;
		}
		
		vAimAt += vTargetAccuracyTracker * normalisedOffset;
		
		trackWeight = Mathf.Lerp(trackWeight, trackWeightTarget, 0.5f);
		
		// orient the weapon and torso to the AI Target.
		ownerBrain.AdjustAimToTargetPoint(vAimAt , trackWeight, 0.4f);
	}
	
	public override void Message_AlertMe (AIAlerter alerter)
	{
		if (alerter.alertLevel < alertResponse)
			return;

		if (ownerBrain && ownerBrain.ownerAnim)
			ownerBrain.ownerAnim.SetBool(animID_Aim, true);
	}
	
	public override void BrainUpdate ()
	{
		
		// reasons to stop fireing
		if (shotsFired >= shootCount || currentFireTime > fireTime)
		{
			return;
		}
		
		if (alertResponse >= 0 && globalAlert && MonoSingleton<AIAlertManager>.Instance.globalAlertLevel > alertResponse)
		{
			ownerBrain.ownerAnim.SetBool(animID_Aim, true);
		}
	}

	public override void BrainActiveLateUpdate ()
	{
		if(aimAdjust && EnemyManager.GetMainPlayer())
		{
			AimToTarget();
		}
	}
	
	public override void BrainLateUpdate ()
	{
		if (ownerBrain.isDead()) 
			return;
		
		bool inReload = this.inReload();
		bool inSpawn = this.inSpawn();
		bool inStop = this.inStop();
		bool inDraw = this.inDraw();
		bool inFire = this.inFire();

		if (inSpawn || inStop || inDraw || inReload)
		{
			activateFireWarning = true;
			trackWeightTarget = 0.0f;
			
			float uAimWeight = 1.0f-ownerBrain.ownerAnim.GetFloat(animVAR_Curve_AimWeight);
			if(uAimWeight > 0.0f || inSpawn)
				trackWeight = trackWeightTarget = Mathf.Max(uAimWeight,trackWeightTarget);
		}
		else
		{
			// this does the cinematic fireshield moment when the AI is about to fire.
			ownerBrain.ActivateFireWarning();
			
			if (inFire)
			{
				// Get visible.
				trackWeightTarget = 1.0f;
			}
		}
		
		if (aimAdjust)
		{	
			// no adjustment during reload and idle.
			if (inDraw || inFire || inReload || inReload || inSpawn || inStop)
			{	
				// adjust our aim to the player
				if (EnemyManager.GetMainPlayer())
				{
					AimToTarget();
				}
			}
		}
	}
	
	public void ResetOnModeExit()
	{
		if (resetShotsOnExit)
			shotsFired = 0;
		
		currentFireTime = 0;
		
		// clear the firing method for the animator - dropping back to idle
		ownerBrain.ownerAnim.SetBool(animID_Aim, false);
		
		// reset controller for firing
		enemyController.StopFireDeterminisitic();
	}
}
