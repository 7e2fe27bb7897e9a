/*
 * Moves a character to the brain's stand position (vStandPos) and settles it there. Each awake
 * update measures the flat distance to that point against a stop radius chosen from the current
 * animator state. On first entering the radius it stores the stop point and angle and notifies the
 * brain once; the stop animation then pulls the root onto that point with MatchTarget. Outside the
 * radius it clears the reached flag and turns toward the destination, but only while a moving
 * state plays and no stop state is active. matchTargetInitialised links arrival, UpdateStop and
 * death, so each arrival starts one match.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIAction_MoveTo : AIAction
{
	public enum MovementMode
	{
		Cower = -1,
		Idle = 0,
		StartStop = 1,
		Walk = 2,
		Run = 3,
	}

	private float stopPointAngle;

	/// <summary>
	/// Flat arrival radius in metres. CalculateCloseProximity overwrites it whenever the current or
	/// next animator state has an entry in stoppingDistances.
	/// </summary>
	public float closeProximity = 2f;

	private float stoppingValue;

	public static int walkStartState = Animator.StringToHash("Base Layer.WalkStart");

	public static int walkState = Animator.StringToHash("Base Layer.Walk");

	public static int walkStateB = Animator.StringToHash("Base Layer.WalkB");

	public static int walkStopState = Animator.StringToHash("Base Layer.WalkStop");

	public static int walkStopFireState = Animator.StringToHash("Base Layer.Fire");

	public static int sprintStartState = Animator.StringToHash("Base Layer.SprintStart");

	public static int sprintState = Animator.StringToHash("Base Layer.Sprint");

	public static int sprintStopState = Animator.StringToHash("Base Layer.SprintStop");

	public static int stumbleState = Animator.StringToHash("Base Layer.Stumble");

	public static int sprintTurnState = Animator.StringToHash("Base Layer.SprintTurn");

	public static int animID_StopStartDir = Animator.StringToHash("StopStartDir");

	public static int animID_MoveMode = Animator.StringToHash("MoveMode");

	/// <summary>
	/// Snapshot of vStandPos taken on arrival, so later changes to the stand position do not move
	/// the match target.
	/// </summary>
	private Vector3 vStopPoint = Vector3.zero;

	private bool locationReached;

	private Vector3 vPreviousPosition = Vector3.zero;

	/// <summary>
	/// Stays -1 until CalculateDistanceToTarget first runs; ActionStatus shows it.
	/// </summary>
	public float distanceToTarget = -1f;

	public float turnRate = 4f;

	public float maxTurn = 12f;

	public bool initFacing = true;

	/// <summary>
	/// Per-instance map from animator state hash to stop radius, filled on first use.
	/// </summary>
	private Dictionary<int, float> stoppingDistances = new Dictionary<int, float>();

	private static Dictionary<string, float> weaponAimAngleAdjust = new Dictionary<string, float>
	{
		{ "HandGun", 5f },
		{ "HandThrownGrenade", 70f }
	};

	private bool matchTargetInitialised;

	public override void InitialiseAction()
	{
		base.InitialiseAction();
		vPreviousPosition = ownerBrain.ownerObject.transform.position;
		ownerBrain.ownerAnim.SetFloat(animID_StopStartDir, 0f);
	}

	public override void LateInit()
	{
		if (initFacing)
		{
			ownerBrain.ForceFacingTarget();
		}
	}

	/// <summary>
	/// The current state wins over the next state; if neither has an entry, the previous radius is
	/// kept. For example, while sprinting the radius becomes 2.5 m, so a SprintStop clip has room
	/// to play, while walking it becomes 0.3 m.
	/// </summary>
	public void CalculateCloseProximity()
	{
		if (stoppingDistances.Count == 0)
		{
			stoppingDistances.Add(sprintState, 2.5f);
			stoppingDistances.Add(walkState, 0.3f);
			stoppingDistances.Add(walkStateB, 0.3f);
		}
		if (stoppingDistances.ContainsKey(ownerBrain.ownerChar.currentBaseState.nameHash))
		{
			closeProximity = stoppingDistances[ownerBrain.ownerChar.currentBaseState.nameHash];
		}
		else if (stoppingDistances.ContainsKey(ownerBrain.ownerChar.nextBaseState.nameHash))
		{
			closeProximity = stoppingDistances[ownerBrain.ownerChar.nextBaseState.nameHash];
		}
	}

	protected override int EvaluateWeight()
	{
		if (ownerBrain.isDead())
		{
			return 0;
		}
		return 999;
	}

	public override string ActionName()
	{
		return "AIAction_MoveTo";
	}

	public override string ActionTokenName()
	{
		return "moveto";
	}

	public override void BrainAwakeUpdate()
	{
		// Rendering is set before the death check, so it also happens for dead brains.
		ownerBrain.SetRender(true, false);
		if (ownerBrain.isDead())
		{
			return;
		}
		CalculateCloseProximity();
		if (CalculateDistanceToTarget())
		{
			// The arrival work runs only on the transition into the radius. Clearing
			// matchTargetInitialised lets UpdateStop start a fresh MatchTarget for this new stop
			// point.
			if (!locationReached)
			{
				vStopPoint = ownerBrain.vStandPos;
				stopPointAngle = ownerBrain.standPosAngle;
				ownerBrain.Message_LocationReached();
				locationReached = true;
				matchTargetInitialised = false;
			}
			UpdateStop();
		}
		else
		{
			// Leaving the radius re-arms arrival, so re-entering it snapshots and notifies again.
			locationReached = false;
			bool stopping = UpdateStop();
			// Turning is skipped during stop states so it does not fight the MatchTarget blend,
			// and is skipped in idle states.
			if (!stopping && inMove())
			{
				UpdateRotation();
			}
		}
	}

	/// <summary>
	/// The turn per frame is deltaTime * Lerp(turnRate, 30, 0.1). With turnRate 4 that is 4 + 0.1 *
	/// 26 = 6.6 per second. Returns true once the reported relative heading is below 5.
	/// </summary>
	public virtual bool UpdateRotation()
	{
		float relativeHeading = 0f;
		maxTurn = 30f;
		float t = 0.1f;
		float turnAmount = Time.deltaTime * Mathf.Lerp(turnRate, maxTurn, t);
		ownerBrain.ownerChar.RotateTowardsDest(turnAmount, ownerBrain.vStandPos, out relativeHeading);
		return relativeHeading < 5f;
	}

	/// <summary>
	/// SprintStart counts as moving only after a quarter of its clip has played (normalizedTime
	/// &gt; 0.25).
	/// </summary>
	private bool inMove()
	{
		if (ownerBrain.ownerChar.currentBaseState.nameHash == walkState || ownerBrain.ownerChar.currentBaseState.nameHash == walkStateB || ownerBrain.ownerChar.currentBaseState.nameHash == sprintState || ownerBrain.ownerChar.currentBaseState.nameHash == walkStartState || ownerBrain.ownerChar.currentBaseState.nameHash == stumbleState || ownerBrain.ownerChar.currentBaseState.nameHash == sprintTurnState)
		{
			return true;
		}
		if (ownerBrain.ownerChar.currentBaseState.nameHash == sprintStartState)
		{
			return ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.25f;
		}
		return false;
	}

	/// <summary>
	/// Returns true while a walk or sprint stop state is next or current; subclasses treat that as
	/// "stopping".
	/// </summary>
	public virtual bool UpdateStop()
	{
		bool result = false;
		if (ownerBrain.isDead())
		{
			// On death any pending match is interrupted so the root is not dragged toward the stop
			// point.
			if (matchTargetInitialised)
			{
				ownerBrain.ownerAnim.InterruptMatchTarget(false);
				matchTargetInitialised = false;
			}
			return false;
		}
		if (ownerBrain.ownerChar.nextBaseState.nameHash == walkStopState || ownerBrain.ownerChar.nextBaseState.nameHash == sprintStopState)
		{
			result = true;
		}
		else if (ownerBrain.ownerChar.currentBaseState.nameHash == walkStopState || ownerBrain.ownerChar.currentBaseState.nameHash == sprintStopState)
		{
			result = true;
			float stopDirWeight = 0f;
			float stopDir = 0f - ownerBrain.ownerAnim.GetFloat(animID_StopStartDir);
			float targetAngle = stopPointAngle + stopDir * stopDirWeight;
			Quaternion targetRotation = Quaternion.Euler(0f, targetAngle, 0f);
			// The guard starts MatchTarget once per arrival rather than every frame. It matches
			// the full position and the Y rotation between 5% and 75% of the stop clip, after
			// cancelling any earlier match in place.
			if (!matchTargetInitialised)
			{
				ownerBrain.ownerAnim.InterruptMatchTarget(false);
				ownerBrain.ownerAnim.MatchTarget(vStopPoint, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), 0.05f, 0.75f);
				matchTargetInitialised = true;
			}
		}
		else if (ownerBrain.ownerChar.nextBaseState.nameHash == walkStopFireState)
		{
			// Entering the fire state moves the transform 20% of the remaining gap toward the stop
			// point on each call.
			ownerBrain.transform.position = Vector3.Lerp(ownerBrain.transform.position, vStopPoint, 0.2f);
		}
		return result;
	}

	/// <summary>
	/// Height is ignored. A distance of exactly zero does not count as reached. For example, with a
	/// radius of 0.3, a distance of 0.25 returns true and a distance of 0 returns false.
	/// </summary>
	private bool CalculateDistanceToTarget()
	{
		vPreviousPosition = ownerBrain.ownerObject.transform.position;
		Vector3 toTarget = ownerBrain.vStandPos - ownerBrain.ownerObject.transform.position;
		toTarget.y = 0f;
		distanceToTarget = toTarget.magnitude;
		return distanceToTarget <= closeProximity && distanceToTarget > 0f;
	}

	public override string ActionStatus()
	{
		return base.ActionStatus() + string.Format("{0:0.00}m vs {1:0.00} {2:0.00}m/s\nStop{3:0.00}", distanceToTarget, closeProximity, ownerBrain.currentMoveSpeed, stoppingValue);
	}
}
