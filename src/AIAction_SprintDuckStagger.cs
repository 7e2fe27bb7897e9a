/*
 * Makes a sprinting character randomly duck or stagger when no other brain is close. Each brain
 * update, a countdown runs only in the Sprint state and while the closest brain is farther than
 * proximitySq. When it expires, the countdown restarts at 2 to 8 seconds and the animator gets the
 * stagger trigger with staggerChance probability, otherwise the duck trigger. The first countdown
 * is 0.5 to 3 seconds; EvaluateWeight is always 0.
 */
using UnityEngine;

public class AIAction_SprintDuckStagger : AIAction
{
	public static int animID_DuckTrigger = Animator.StringToHash("DuckTrigger");

	public static int animID_StaggerTrigger = Animator.StringToHash("StaggerTrigger");

	private static int sprintState = Animator.StringToHash("Base Layer.Sprint");

	private float duckStaggerTimeout;

	/// <summary>
	/// Compared directly against closestBrainProximity.
	/// </summary>
	public float proximitySq = 4f;

	public float staggerChance = 0.25f;

	public override void InitialiseAction()
	{
		duckStaggerTimeout = Random.Range(0.5f, 3f);
	}

	public override string ActionName()
	{
		return "AIAction_SprintDuckStagger";
	}

	public override string ActionTokenName()
	{
		return "runduckstagger";
	}

	public override string ActionStatus()
	{
		return base.ActionStatus() + $"{duckStaggerTimeout:0.00}";
	}

	protected override int EvaluateWeight()
	{
		return 0;
	}

	public override void BrainUpdate()
	{
		ownerBrain.updateClosestBrain = true;
		// With no closest brain, the proximity is treated as infinite, so the countdown can run.
		float closestProximity = float.MaxValue;
		if (ownerBrain.closestBrain != null)
		{
			closestProximity = ownerBrain.closestBrainProximity;
		}
		if (!(closestProximity > proximitySq) || ownerBrain.ownerChar.currentBaseState.nameHash != sprintState)
		{
			return;
		}
		duckStaggerTimeout -= Time.deltaTime;
		if (!(duckStaggerTimeout < 0f))
		{
			return;
		}
		duckStaggerTimeout = Random.Range(2f, 8f);
		if (Random.Range(0f, 1f) < staggerChance)
		{
			ownerBrain.ownerAnim.SetTrigger(animID_StaggerTrigger);
		}
		else
		{
			ownerBrain.ownerAnim.SetTrigger(animID_DuckTrigger);
		}
	}
}
