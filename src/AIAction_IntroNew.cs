/*
 * Extends the intro action to pin the AI to its spawn node through its Camera_Prop and GameRoot
 * bones. The position override records the spawn node position on every call and, while the first
 * intro frame is still pending, resets a frame counter to zero. The late update then snaps fully
 * to the target on the zero frame. After that it blends toward the target by the animation's
 * normalised time as the counter runs negative.
 */
using UnityEngine;

/// <summary>
/// A New Version of the AIAction_Intro with the goal of improving rotation and localising AI space.
/// </summary>
public class AIAction_IntroNew : AIAction_Intro {
	Transform camBoneTrans;
	Transform rootBoneTrans;
	
	/// <summary>
	/// Frame counter that each late update decrements: 0 means snap fully this late update, and a
	/// negative value means blend.
	/// </summary>
	int	setInitialPosition = 0;
	
	float blendNormalisedStart = 0f;
	
	public bool hackHeight = false;

	Vector3 vTargetPosition;

	protected override void SetInitialPosition() {
		if (introFirstFrame) {
			setInitialPosition = 0;
		}
		vTargetPosition = ownerBrain.ownerChar.spawnNode.transform.position;
		base.SetInitialPosition();
	}
	
	public override void BrainActiveUpdate() {
		base.BrainActiveUpdate();
	}
	
	public override void BrainActiveLateUpdate() {
		if (setInitialPosition == 0) {
			SetPositionFromPositioningBone(true, vTargetPosition);	// sets correctly for initial nav reference
		}
		else if (setInitialPosition < 0) {
			SetPositionFromPositioningBone(false, vTargetPosition);
		}
		
		setInitialPosition --;
	}
	
	void SetPositionFromPositioningBone(bool initialSet, Vector3 vTargetPos) {
		
		// Both bones are looked up once and then cached. If either is missing, nothing moves and
		// the lookup is tried again on the next call.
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
		
		// Offset from the camera bone to the root bone. For example, a camera bone at (2,0,1) and
		// a root at (0,0,0) give (-2,0,-1), so a target of (10,0,5) moves the owner to (8,0,4).
		Vector3 repositionAmount = -(camBoneTrans.position - rootBoneTrans.position);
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


	public override string ActionName() {
		return "AIAction_IntroNew";
	}
	
	public override string ActionTokenName() {   // for the battle log
		return "intronew";
	}
}
