/*
 * Walks the brain through its spawn node's position points in order, using only the first
 * pointCount + 1 points when pointCount is zero or more. InitialiseAction can place the owner on
 * point 0 and sends it towards point 1. Each Message_LocationReached then moves to the next index,
 * goes back to 0 when loop is set, or else ends. Ending idles the character, drops this action's
 * weight to 0 and, with deleteAtEnd, flags the character for removal.
 */
using System;
using UnityEngine;

/// <summary>
/// Walks the brain along its spawn node's position points ("patrol" in the brain presets).
/// </summary>
public class AIAction_Patrol : AIAction
{
	public int pointCount = -1;
	public bool setStartPos = true;
	public bool deleteAtEnd = true;
	public bool loop;

	private bool finished;

	public override void InitialiseAction()
	{
		base.InitialiseAction();
		logicController.RegisterLogicMode((int)AIBrainManager.ActionModes.Patrol, Patrol_Begin, null, null);
		SetPrimaryLogicMode(AIBrainManager.ActionModes.Patrol);
		if (ownerBrain.spawnNode == null || ownerBrain.spawnNode.positionPoints.Count == 0)
		{
			finished = true;
			return;
		}
		if (setStartPos)
		{
			ownerBrain.ownerObject.transform.position = ownerBrain.spawnNode.positionPoints[0].position;
		}
		ownerBrain.SetMoveToIndex(LastIndex() > 0 ? 1 : 0);
	}

	private int LastIndex()
	{
		// With 5 points and pointCount 2, the count becomes min(5, 3) = 3, so the last index is 2.
		// With pointCount -1, all 5 points are used and the last index is 4.
		int count = ownerBrain.spawnNode.positionPoints.Count;
		if (pointCount >= 0)
		{
			count = Mathf.Min(count, pointCount + 1);
		}
		return count - 1;
	}

	private void Patrol_Begin(int prevMode)
	{
		ownerBrain.SetMovementMode(AIAction_MoveTo.MovementMode.Walk);
	}

	protected override int EvaluateWeight()
	{
		if (finished || ownerBrain.isDead())
		{
			return 0;
		}
		return (int)ActionWeights.PATROL;
	}

	public override void Message_LocationReached(bool lastNode)
	{
		if (finished)
		{
			return;
		}
		if (!lastNode && ownerBrain.moveToPointIndex < LastIndex())
		{
			ownerBrain.SetMoveToIndex(ownerBrain.moveToPointIndex + 1);
			return;
		}
		if (loop)
		{
			ownerBrain.SetMoveToIndex(0);
			return;
		}
		finished = true;
		ownerBrain.SetMovementMode(AIAction_MoveTo.MovementMode.Idle);
		if (deleteAtEnd)
		{
			ownerBrain.HandleRemoval(false);
		}
	}

	public override string ActionName()
	{
		return "AIAction_Patrol";
	}

	public override string ActionTokenName()
	{
		return "patrol";
	}
}
