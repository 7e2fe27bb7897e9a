/*
 * Adapts the melee action to PVP trigger markers. The intro setup claims a melee marker and picks
 * the entry animation from its direction, and the initial placement moves the spawn node onto that
 * marker. The strike delay is scaled by the enemy's aggression. A late update snaps the AI to the
 * recorded spawn node position through its Camera_Prop and GameRoot bones on the first call, then
 * blends toward it by the animation's normalised time. The sting flag is set without posting any
 * audio event.
 */
using UnityEngine;
public class AIAction_MeleePVP : AIAction_Melee {
	public float delayRandom = 0.5f;
	
	Transform camBoneTrans;
	Transform rootBoneTrans;
	
	int	setInitialPosition = 0;
	
	float blendNormalisedStart = 0f;
	
	public bool hackHeight = true;

	Vector3 vTargetPosition;
	
	public override void LateInit() {			// first update after initialised
		ResetStrikeDelay();
		
		// start the music !
		stingPlaying = true;
	}
	
	protected virtual void CheckForStingMusicEnd() {
	}
	
	// preset setup
	protected override void SetupIntroAnim() {
		ownerBrain.pvpTriggerMarker = MonoSingletonAuto<PVPEnemyTriggerMarkerManager>.Instance.FindMeAMarker(PVPEnemyTriggerMarker.Usage.Melee);
		
		ownerBrain.okToDieReact = true;
		// With no marker found, spawnAnim keeps its current value. FromLeft gives 1, FromRight
		// gives 0, PopUp gives -1, and any other direction gives 1.
		if (ownerBrain.pvpTriggerMarker) {
			switch(ownerBrain.pvpTriggerMarker.entryDirection) {
			case PVPEnemyTriggerMarker.EntryDirection.FromLeft:
				spawnAnim = 1f;
				break;
			case PVPEnemyTriggerMarker.EntryDirection.FromRight:
				spawnAnim = 0f;
				break;
			case PVPEnemyTriggerMarker.EntryDirection.PopUp:
				spawnAnim = -1f;
				break;
			default:
				spawnAnim = 1f;
				break;
			}
		}
		
		if ( spawnAnim < 0f ) {
			ownerBrain.ownerAnim.SetTrigger(animID_SpawnTriggerPopUp);
		} else {
			ownerBrain.ownerAnim.SetTrigger(animID_SpawnTrigger);
		}
		
		ownerBrain.ownerAnim.SetFloat(spawnAnimID, spawnAnim);
	}
	
	protected override void ResetStrikeDelay() {
		// Mathf.Lerp clamps aggression to 0–1, so aggression 0 gives delayMax and 1 gives
		// delayMin. With the defaults and aggression 0.5, the base is 1.0 s, plus 0 to 0.5 s of
		// random extra.
		strikeDelay = Mathf.Lerp(delayMax, delayMin, ownerBrain.ownerEnemyController.aggression);
		strikeDelay += Random.Range(0f, delayRandom);
	}

	protected override void SetInitialPosition() {	// for bot match inital placement
		// Without a marker the base placement is skipped, so introFirstFrame stays true. The awake
		// update then calls this again each frame, which refreshes the target position.
		if (ownerBrain.pvpTriggerMarker != null) {
			ownerBrain.spawnNode.transform.position = ownerBrain.pvpTriggerMarker.transform.position;
			base.SetInitialPosition();
		}
		
		vTargetPosition = ownerBrain.ownerChar.spawnNode.transform.position;
	}
	
	public override string ActionStatus() {    // for the setup status
		return BasicStatus();
	}
	
	public override string ActionName() {
		return "AIAction_MeleePVP";
	}
	
	public override string ActionTokenName() {   // for the battle log
		return "meleepvp";
	}
	
	public override void BrainLateUpdate() {
		// setInitialPosition starts at 0 and nothing here resets it, so only the first late update
		// uses a full-weight snap and later ones blend.
		if (setInitialPosition == 0) {
			SetPositionFromPositioningBone(true, vTargetPosition);	// sets correctly for initial nav reference
		}
		else if (setInitialPosition < 0) {
			SetPositionFromPositioningBone(false, vTargetPosition);
		}
		
		setInitialPosition --;
		
		base.BrainLateUpdate();
	}
	
	void SetPositionFromPositioningBone(bool initialSet, Vector3 vTargetPos) {
		
		if (camBoneTrans == null) {
			camBoneTrans = ownerBrain.ownerChar.SearchHierarchyForBone(ownerBrain.transform, "Camera_Prop");
			
			if (camBoneTrans == null) {
				return;
			}
		}
		
		Debug.DrawLine(camBoneTrans.position - Vector3.right, camBoneTrans.position + Vector3.right, Color.red);
		Debug.DrawLine(camBoneTrans.position - Vector3.up, camBoneTrans.position + Vector3.up, Color.red);
		Debug.DrawLine(camBoneTrans.position - Vector3.forward, camBoneTrans.position + Vector3.forward, Color.red);
		
		if (rootBoneTrans == null) {
			rootBoneTrans = ownerBrain.ownerChar.SearchHierarchyForBone(ownerBrain.transform, "GameRoot");
			
			if (rootBoneTrans == null) {
				return;
			}
		}
		
		Debug.DrawLine(rootBoneTrans.position - Vector3.right, rootBoneTrans.position + Vector3.right, Color.yellow);
		Debug.DrawLine(rootBoneTrans.position - Vector3.up, rootBoneTrans.position + Vector3.up, Color.yellow);
		Debug.DrawLine(rootBoneTrans.position - Vector3.forward, rootBoneTrans.position + Vector3.forward, Color.yellow);
		
		Vector3 repositionAmount = -(camBoneTrans.position - rootBoneTrans.position);
		// hackHeight defaults to true in this class, so the vertical offset is dropped and only
		// the horizontal position is corrected.
		if (hackHeight) {
			repositionAmount.y = 0f;
		}
		
		float normAmount = 1f;
		if (!initialSet) {
			float range = 1f - blendNormalisedStart;
			float posNorm = ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).normalizedTime - blendNormalisedStart;
			normAmount = posNorm / range;
			
			normAmount = AIBrain.EaseNormalised(normAmount, 2f);
		}
		
		ownerBrain.transform.position = Vector3.Lerp(ownerBrain.transform.position, vTargetPos + repositionAmount, normAmount);
	}
}
