using UnityEngine;
using System.Collections.Generic;

/// <summary> Intro animation,triggers the other animations for the specific entrance of the AI.
/// </summary>
public class AIAction_Intro : AIAction {
	public static int		animID_SpawnTrigger = Animator.StringToHash("SpawnTrigger");
	protected static int	spawnAnimID = Animator.StringToHash("SpawnAnim");
	static int				animState_SpawnAnim = Animator.StringToHash("Base Layer.SpawnAnim");
	
	public List<int> 		spawnAnims = new List<int>();
	public bool 			instantOffscreen = true;
	public bool 			triggerAnim = true;
	public float			normalisedEnd = 0.9f;
	public bool 			useFaceToTarget = true;
	public float			faceRate = 0.35f;
	public float			introOffscreenCheck = 1f;
	public bool 			proximityEnd = false;

	private Transform leftFootBone;
	private Transform rightFootBone;
	
	protected bool introFirstFrame = true;
	private bool faceToTarget = false;

	private bool matchTargetActive = false;
	
	private float introOffscreenTime = 0f;
	
	public override void InitialiseAction() {
		ownerBrain.okToShoot = true;
		ownerBrain.okToHitReact = false;
		ownerBrain.okToDieReact = true;
		
		matchTargetActive = false;
		
		// prepare for rebirth
		introFirstFrame = true;
		
		base.InitialiseAction();
	}
	
	protected virtual void SetupIntroAnim() {
		introOffscreenTime = 0f;
		ownerBrain.okToHitReact = false;
		ownerBrain.okToDieReact = true;
		
		// check for a spawn on screen special case
		if (instantOffscreen) {
			ownerBrain.CalculateNormalisedScreenPositon ( AIBrain.NormalisedCalc.FromSpawnNode );
			bool offScreen = ownerBrain.isOffScreen( .1f, .1f );
			if (offScreen) {
				ownerBrain.okToHitReact = true;
				ownerBrain.okToDieReact = true;
				removeMeFromBrain = true;
				if (useFaceToTarget) {
					float ft = 0f;
					if (EnemyManager.GetMainPlayer()) {
						ownerBrain.ownerChar.RotateTowardsDest(1f, EnemyManager.GetMainPlayer().transform.position, out ft);
					}
					// get the initial look dest
					ownerBrain.AdjustAimToTargetPoint(ownerBrain.vFireAtPos, 1f, 1f);
				}
				ownerBrain.SetRender(true, false);
				return;
			}
		}
		
		int spawnAnim = -1;	// invalid
		
		if (spawnAnims.Count == 0) {
			// first check if we are an actual enemy
			if (ownerBrain.ownerChar.spawnNode) {
				// first attempt to grab the spawn node
				EnemyBaseSpawn spawner = ownerBrain.ownerChar.spawnNode as EnemyBaseSpawn;
				
				if (spawner) {
					spawnAnim = (int)spawner.spawnAnim;
				}
			}
		}
		else {
			// grab a random anim from our data
			spawnAnim = spawnAnims[Random.Range(0, spawnAnims.Count)];
		}
		
		if (spawnAnim >= 0) {
			ownerBrain.ownerAnim.SetFloat(spawnAnimID, (float)spawnAnim);
			
			if (triggerAnim) {
				ownerBrain.ownerAnim.SetTrigger(animID_SpawnTrigger);
			}
		}
	}
	
	void ActivateMatchTarget() {
		if (matchTargetActive == false) {
			if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_SpawnAnim) {
				matchTargetActive = true;
			}
		}
	}

	public override void PostWeaponAdd() {
		// we call this here rather than Init to make sure everything is setup before we do
		ownerBrain.SetRender(false, false);
		SetupIntroAnim();
		
		// setup the initial transform point
		SetInitialPosition();
	}
	
	protected override bool RemoveActionOnDeactivate() {
		return true;
	}
	
	bool CloseToEndTargetPosition() {
		// first check we havent got these already setup !
		if (leftFootBone == null) {
			leftFootBone = ownerBrain.ownerChar.SearchHierarchyForBone(ownerBrain.transform, "L_Foot");
		}
		
		if (rightFootBone == null) {
			rightFootBone = ownerBrain.ownerChar.SearchHierarchyForBone(ownerBrain.transform, "R_Foot");
		}
		
		if (leftFootBone && rightFootBone) {
			Vector3 targetPos = (leftFootBone.transform.position + rightFootBone.transform.position) /2;
			
			float threshold = 0.25f;
			return (targetPos - ownerBrain.ownerChar.spawnNode.transform.position).sqrMagnitude < threshold;
		}
		return false;
	}
	
	protected override int EvaluateWeight() {
		// this intro is done when its normalized time is > 0.9
		AnimatorStateInfo ainfo = ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0);
		
		// check what circumstance we finish under.
		bool naturalEnd = false;
		if (proximityEnd) {
			naturalEnd = CloseToEndTargetPosition();
		}
		
		bool animEnd = naturalEnd || ainfo.normalizedTime > normalisedEnd;
		bool forcedEnd = removeMeFromBrain;
		bool hackEnded = ownerBrain.okToHitReact;
		
		naturalEnd = animEnd || forcedEnd || hackEnded;
		
		// death during the intro should remove the AI
		if (ownerBrain.isDead()) {
			if (naturalEnd) {
				return -1;
			}
			
			return (int)ActionWeights.INTRO;
		}
		
		if (animEnd || forcedEnd) {		// Removeme is forced if we have off screen spawning,rather than having lots of special cases.	
			// check that hack - if the ai has spawned offscreen, we immediately remove it
			if (ownerBrain.isOffScreen(0f,0f)) {
				introOffscreenTime += Time.deltaTime;
				
				if (introOffscreenTime > introOffscreenCheck) {
					ownerBrain.HandleRemoval(true);
					return -1;
				}
				return (int)ActionWeights.INTRO;
				
			} else {
			
				removeMeFromBrain = true;		// force this because we dont know which has been triggered
				ownerBrain.okToHitReact = true;
				return -1;
			}
		}
		
		return (int)ActionWeights.INTRO;		// always on the bottom !!!!
	}
	
	public override void BrainActiveUpdate() {
		
		ActivateMatchTarget();
		
		SetInitialPosition();
		
		ownerBrain.SetRender(true, false);

		ownerBrain.okToShoot = ownerBrain.isOnScreen(0.1f, 0.1f);
		
		// ROTATIONS - with syncing
		if (faceToTarget) {
			float rtd = 0f;
			if (EnemyManager.GetMainPlayer()) {
				ownerBrain.ownerChar.RotateTowardsDest(faceRate, EnemyManager.GetMainPlayer().transform.position, out rtd);
			}
		}
	}
	
	protected virtual void SetInitialPosition() {
		if (introFirstFrame) {
			// first check we are in the correct animation static
			if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_SpawnAnim) {
				// we only want to set this once until the anim animation plays properly		
				ownerBrain.SetInitialPositionFromPositioningBone();
				
				// once we match the target we dont want to do it again
				introFirstFrame = false;
			}
		}
	}
	
	public override void OnAnimEvent_AIBrainHandler(int i) // anim events from the shooting anims
	{
		if ( i == 1005 )
		{
			// this will cover all neutral spawn cases
			Vector3 targetPos = ownerBrain.spawnNode.transform.position;
			Debug.DrawLine(targetPos, targetPos + Vector3.up * 100f, Color.yellow);
			
			// interact with what ever it is this is close to.
			if ( !MonoSingletonAuto<InteractManager>.Instance.ProcessInteractMessage ( targetPos ) ) {
				// check at the head point
				MonoSingletonAuto<InteractManager>.Instance.ProcessInteractMessage ( ownerBrain.ownerChar.GetHeadPos() );
			}
		} else if ( i == 1006 ) {
			if ( useFaceToTarget )
			{
				faceToTarget = true;
			}
		} else if ( i == 1100 ) {
			// fix for intro being removed during anim.
			ownerBrain.okToHitReact = false;
			ownerBrain.okToDieReact = false;
		} else if ( i == 1101 ) {
			ownerBrain.okToDieReact = true;
		}
	}
	
	public override string ActionName() {
		return "AIAction_Intro";
	}
	
	public override string ActionTokenName() {   // for the battle log
		return "intro";
	}
}
