/*
 * Implements an AI action that repeatedly damages nearby environment targets and then drops out of
 * its brain. BrainAwakeUpdate is the clock: it counts frame time and calls DoSmash once the delay
 * is exceeded. After windowSmashCount smashes, or as soon as DoSmash finds nothing in range, it
 * sets removeMeFromBrain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AIAction_WindowSmash : AIAction
{
	private float				hitTimer;
	
	// Parameters:
	private int				windowSmashCount = 5; // number of hits needed
	private float			delayBetweenHits = 0.2f;
	/// <summary>
	/// Squared so it can be compared with sqrMagnitude without a square root; 3 * 3 gives a 3 unit
	/// reach.
	/// </summary>
	private float			radiusSquare = (3.0f * 3.0f);
		
	private List<TargetMarker>	targetsInRange = new List<TargetMarker>();
		
	public AIAction_WindowSmash() : base()
	{
	}
	
	public override void InitialiseAction()
	{
		base.InitialiseAction();
	}
	
	protected override int EvaluateWeight()
	{
		return 999; // always wins
	}

	public override string ActionName()
	{
		return "AIAction_WindowSmash";
	}
	
	public override string ActionTokenName()
	{
		return "WindowSmash";
	}
	
	public override string ActionStatus()
	{
		return base.ActionStatus();
	}
	
	public override void BrainAwakeUpdate()
	{
		// The frame that fires resets the timer without adding its deltaTime, so at a steady 60
		// fps (about 0.0167 s per frame) roughly 13 frames accumulate before each smash.
		if (hitTimer > delayBetweenHits)
		{
			hitTimer = 0.0f;
			DoSmash();
			windowSmashCount--;
			if (windowSmashCount <= 0)
			{
				removeMeFromBrain = true;
				return;
			}
		}
		else
		{
			hitTimer += Time.deltaTime;
		}		
	}
	
	private void DoSmash()
	{
		if (targetsInRange.Count == 0)
		{
			HashSet<TargetMarker> envTargets = TargetMarkerManager.GetTargetMarkerList(TargetMarker.TargetType.Environment);
			foreach (TargetMarker target in envTargets)
			{
				Transform targetTransform = target.transform;
				if ((targetTransform.position - ownerBrain.transform.position).sqrMagnitude <= radiusSquare)
				{
					targetsInRange.Add(target);
				}
			}
		}
		
		if (targetsInRange.Count == 0)
		{
			removeMeFromBrain = true;
			return;
		}
				
		foreach (TargetMarker target in targetsInRange)
		{
			Transform targetTransform = target.transform;
			if (targetTransform.gameObject == null)
			{
				continue;
			}
				
			DamageLevel[] dmgLvls = targetTransform.gameObject.GetComponentsInChildren<DamageLevel>();
			// Only the first DamageLevel found under the target receives the hit, and targets
			// without one are skipped.
			if (dmgLvls != null && dmgLvls.Length > 0 && dmgLvls[0] != null)
			{
				HitInfo	hitInfo = new HitInfo();

				// Customize hit info to crash it down!
				hitInfo.attackingObject = ownerBrain;
				hitInfo.receivingCollider = dmgLvls[0].GetComponent<Collider>();
				hitInfo.hitPoint = targetTransform.position;
				hitInfo.hitNormal = Vector3.up;
				hitInfo.ignoreHit = false;
				hitInfo.attackSource = Weapon.AttackSource.Enemy;
				hitInfo.weaponType = WeaponDatabase.WeaponType.Undefined;
				hitInfo.ownerWeaponID = 0;
				hitInfo.attackDamageHandler = null;
				
				hitInfo.SetDamage(1.1f);
				dmgLvls[0].SendMessage("Hit", hitInfo, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		// Emptied after every smash so the next one rescans the markers and uses positions current
		// at that time.
		targetsInRange.Clear();		
	}	

	
}
