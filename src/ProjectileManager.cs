/*
 * Tracks hostile projectiles in flight so that a caller can ask how much projectile danger
 * surrounds a point. Projectile.OnFire adds each fired projectile here, and a projectile's pool
 * destruction removes it. The whole set is emptied when the "OnStartLevelExit" event fires.
 */
using UnityEngine;
using ZALVATIA;
using System.Collections.Generic;


public sealed class ProjectileManager : MonoSingletonAuto<ProjectileManager>
{
	public bool								debugRender;				// Set this to debug projectile-related stuff
	public HashSet<Projectile> projectileList = new HashSet<Projectile>();

	public void Awake()
	{		
		EventSet.EventDelegate eventHandler_OnStartLevelExit = delegate(MonoBehaviour obj, System.EventArgs args)
		{
			this.OnStartLevelExit();
		};
		EventManager.AddListener("OnStartLevelExit", eventHandler_OnStartLevelExit);
	}

	public void AddProjectile(Projectile proj)
	{
		// Only Enemy and EnemyBoss owners are tracked, so player shots never add to the hazard
		// weight.
		if (proj.ownerType == Weapon.OwnerType.Enemy || proj.ownerType == Weapon.OwnerType.EnemyBoss)
		{
			if (!projectileList.Contains(proj))
			{
				projectileList.Add(proj);
			}
		}
	}

	public void RemoveProjectile(Projectile proj)
	{
		projectileList.Remove(proj);
	}

	// Optimised version - faster normalisation!
	public float CalculateHazardWeight(Vector3 vPointOfInterest, float MinDistanceSq)
	{
		float SumOfProjectileWeights = 0.0f;

		foreach (Projectile p in this.projectileList)
		{
			float SqDist = ZALVATIA.Math.sqrMagnitudeXZ(p.transform.position - vPointOfInterest);
			// Each projectile within range adds a weight that falls linearly from 1 at the point
			// to 0 at the range edge. For example, with MinDistanceSq 25 and SqDist 9 the weight
			// is (25 - 9) / 25 = 0.64. A projectile exactly at the edge adds nothing, and a
			// MinDistanceSq of 0 always gives 0.
			if (SqDist < MinDistanceSq)
			{
				// weight is higher the closer we are to the projectile
				float w = (MinDistanceSq - SqDist) / MinDistanceSq;
				
				SumOfProjectileWeights += w;
			}
		}
		
		return SumOfProjectileWeights;
	}


	void OnStartLevelExit()
	{
	        this.projectileList.Clear();
	}
}
