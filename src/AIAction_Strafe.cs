/*
 * A MoveTo variant that keeps facing the fire-at point while drifting toward the stand position
 * through the DirLR and DirFB blend parameters. The base BrainAwakeUpdate calls UpdateRotation
 * while moving; UpdateStop always returns false, so stop states never block it and MatchTarget
 * never starts. LateInit does not call the base version, so no forced facing happens and
 * vFireAtPos is set to the player target.
 */
using UnityEngine;

public class AIAction_Strafe : AIAction_MoveTo
{
	protected static int animVAR_StrafeDir = Animator.StringToHash("StrafeDir");

	protected static int animVAR_DirLR = Animator.StringToHash("DirLR");

	protected static int animVAR_DirFB = Animator.StringToHash("DirFB");

	public bool trackTarget;

	private float dotFacing;

	private bool initialFacingSet;

	private float trackWeight = 1f;

	private float strafeFacing;

	private float speed;

	public float turnSpeed = 0.05f;

	private Vector3 vDeltaLerp = Vector3.zero;

	public override void LateInit()
	{
		ownerBrain.vFireAtPos = AIBrainManager.vPlayerPos_Target;
	}

	/// <summary>
	/// Speed eases toward 1 while the target is more than about 0.32 m away (squared distance 0.1),
	/// and toward 0 otherwise. The direction follows at turnSpeed but snaps when speed is below
	/// 0.05. For example, with a target to the right and speed 0, DirLR becomes 1 * 0.05 = 0.05 on
	/// the first call.
	/// </summary>
	private void UpdateStrafeMovement2D()
	{
		Vector3 localTarget = base.ownerBrain.ownerChar.transform.InverseTransformPoint(ownerBrain.vStandPos);
		localTarget.y = 0f;
		float sqrMagnitude = localTarget.sqrMagnitude;
		float to = 0f;
		float lerpRate = turnSpeed;
		if (sqrMagnitude > 0.1f)
		{
			to = 1f;
			if (speed < 0.05f)
			{
				lerpRate = 1f;
			}
		}
		localTarget.Normalize();
		vDeltaLerp = Vector3.Lerp(vDeltaLerp, localTarget, lerpRate);
		speed = Mathf.Lerp(speed, to, turnSpeed);
		ownerBrain.ownerAnim.SetFloat(animVAR_DirLR, vDeltaLerp.x * speed);
		ownerBrain.ownerAnim.SetFloat(animVAR_DirFB, vDeltaLerp.z * speed);
	}

	public override bool UpdateRotation()
	{
		float relativeHeading = 0f;
		// The turn amount is fixed and not scaled by deltaTime, unlike the base version.
		float maxTurnSpeed = 1000f;
		ownerBrain.ownerChar.RotateTowardsDest(maxTurnSpeed, ownerBrain.vFireAtPos, out relativeHeading);
		if (trackTarget)
		{
			ownerBrain.AdjustAimToTargetPoint(ownerBrain.vFireAtPos, trackWeight, 0.4f);
		}
		UpdateStrafeMovement2D();
		return relativeHeading < 5f;
	}

	public override bool UpdateStop()
	{
		return false;
	}

	public override string ActionName()
	{
		return "AIAction_Strafe";
	}

	public override string ActionTokenName()
	{
		return "strafe";
	}

	public override string ActionStatus()
	{
		return base.ActionStatus() + string.Format("Dist{0:0.00}m dot{1:0.00}", distanceToTarget, dotFacing);
	}
}
