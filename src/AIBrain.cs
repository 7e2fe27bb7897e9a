using System;
using UnityEngine;

/// <summary>
/// The brain of an enemy or civilian: its owner references, targeting, movement, on-screen
/// tests, reaction flags, ragdoll and alerts. Its actions (AIAction_*) read and drive it.
/// </summary>
public class AIBrain : MonoBehaviour
{
	public enum EnemyType
	{
		Grunt,
		Crew,
		Boss,
		TankCop,
		TankCrew,
		CivilianMale,
		CivilianFemale,
	}

	public enum NormalisedCalc
	{
		FromSpawnNode,
		FromFeet,
	}

	public Animator ownerAnim;
	public CharController ownerChar;
	public EnemyBaseController ownerEnemyController;
	public GameObject ownerObject;
	public CharBaseSpawn spawnNode;
	public EnemyCard enemyCard;
	public PVPEnemyTriggerMarker pvpTriggerMarker;
	public EnemyType enemyType;

	public Vector3 vFireAtPos;
	public Vector3 vStandPos;
	public float standPosAngle;
	public Vector2 vNormalisedScreen;
	public NormalisedCalc normaliseCalcFrom;
	public float onScreenTime;
	public int moveToPointIndex;
	public float currentMoveSpeed;

	public bool okToShoot;
	public bool okToHitReact;
	public bool okToDieReact;
	public float threat = 1f;
	public bool hasRagdollAbility;
	public AIAlerter.AlertType alertTo;

	public string animSetString;
	public bool useMultiPartGlow;
	public Color glowAttackColor;
	public Color glowInactiveColor;

	public bool updateClosestBrain;
	public AIBrain closestBrain;
	public float closestBrainProximity;

	public static float EaseNormalised(float normalised, float power)
	{
		throw new NotImplementedException();
	}

	public bool isDead()
	{
		throw new NotImplementedException();
	}

	public bool isCivilian()
	{
		throw new NotImplementedException();
	}

	public bool isOffScreen(float marginX, float marginY)
	{
		throw new NotImplementedException();
	}

	public bool isOnScreen(float marginX, float marginY)
	{
		throw new NotImplementedException();
	}

	public void CalculateNormalisedScreenPositon(NormalisedCalc calcFrom)
	{
		throw new NotImplementedException();
	}

	public void SetRender(bool render, bool includeWeapons)
	{
		throw new NotImplementedException();
	}

	public void HandleRemoval(bool immediate)
	{
		throw new NotImplementedException();
	}

	public void ActivateFireWarning()
	{
		throw new NotImplementedException();
	}

	public void AdjustAimToTargetPoint(Vector3 targetPoint, float trackWeight, float rate)
	{
		throw new NotImplementedException();
	}

	public void TrackMe(float trackWeight, Vector3 offset, float rate)
	{
		throw new NotImplementedException();
	}

	public void TrackWorld(float trackWeight, Vector3 worldPosition)
	{
		throw new NotImplementedException();
	}

	public void SetMovementMode(AIAction_MoveTo.MovementMode mode)
	{
		throw new NotImplementedException();
	}

	public void SetMoveToIndex(int index)
	{
		throw new NotImplementedException();
	}

	public void SetMoveToPosition(Vector3 position)
	{
		throw new NotImplementedException();
	}

	public void ForceFacingTarget()
	{
		throw new NotImplementedException();
	}

	public void SetInitialPositionFromPositioningBone()
	{
		throw new NotImplementedException();
	}

	public void SetAnimController(string animSet)
	{
		throw new NotImplementedException();
	}

	public void DoRagdollExplosion(Vector3 position, float force, float upwardsForce, float radius)
	{
		throw new NotImplementedException();
	}

	public void Message_AlertMe(AIAlerter alerter)
	{
		throw new NotImplementedException();
	}

	public void Message_LocationReached()
	{
		throw new NotImplementedException();
	}
}
