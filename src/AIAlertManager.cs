/*
 * Keeps the scene-wide set of active AIAlerter objects and broadcasts them to AI brains. Alerters
 * register and unregister themselves through AddAlert and RemoveAlert. Each Update pairs every
 * alerter with every brain in AIBrainManager and calls Message_AlertMe on brains whose alertTo
 * flags share a bit with the alerter's type and that are within its radius. CreateNewAlerter
 * spawns a configured alerter from the pool and raises globalAlertLevel. OnLevelExit makes every
 * alerter expire and empties the set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class AIAlertManager : MonoSingleton<AIAlertManager> 
{
	public enum AlertLevels
	{
		/// <summary>
		/// Several names share a value (50 and 100), so they compare equal when cast to int.
		/// </summary>
		GLOBAL_NOTHING 				= 0,
		Weapon_ShotBase 			= 50,
		AI_DeadAI					= 50,
		Weapon_ShotHit_Environment  = 80,
		Weapon_ShotHit_Character 	= 100,
		PathAlertMessage			= 100,
		AI_FullAlert				= 100,
		IgnoreAlertMessages			= 200,
	}
	
	public GameObject		alerterPrefab;
	
	public bool				debugDisplayAlertList = false;
	
	public int				globalAlertLevel 	= (int)AlertLevels.GLOBAL_NOTHING;

	// Setup Lists
	public HashSet<AIAlerter>		alertList			= new HashSet<AIAlerter>();

	public void SetGlobalAlertLevel(int alertLevel, bool bForceSetting = false)
	{
		// Unless forced, the level only ratchets up: at 80, a request for 50 leaves 80, while a
		// forced 50 sets 50.
		globalAlertLevel = (bForceSetting == true) ? alertLevel : Mathf.Max(globalAlertLevel, alertLevel);
	}

	private void Start()
	{
	}
	
	public void AddAlert(AIAlerter alerter)
	{
		// Add to the alert list if not in it already
		if (!alertList.Contains(alerter))
		{
			alertList.Add(alerter);
		}

	}
	
	public void RemoveAlert(AIAlerter alerter)
	{
		alertList.Remove(alerter);
	}

	
	static public HashSet<AIAlerter> GetAIAlertList(AIAlerter.AlertType checkAlertType = AIAlerter.AlertType.ALL)
	{
		if (checkAlertType == AIAlerter.AlertType.ALL)
		{
			// Returns the manager's own set rather than a copy, so changes a caller makes alter
			// the manager's list.
			return MonoSingleton<AIAlertManager>.Instance.alertList;
		}
		
		HashSet<AIAlerter>		returnHash = new HashSet<AIAlerter>();
		
		foreach (AIAlerter alerter in MonoSingleton<AIAlertManager>.Instance.alertList)
		{
			// Any overlapping bit matches, so filtering for Audible also returns alerters whose
			// type is ALL.
			if ((alerter.alertType & checkAlertType) > 0)	
			{
				returnHash.Add(alerter);
			}
		}
		
		return returnHash;
	}
	
	public	void 				Awake()
	{
		ZALVATIA.EventSet.EventDelegate levelExitDelegate = new ZALVATIA.EventSet.EventDelegate(delegate(MonoBehaviour sender, EventArgs args)
		{
			OnLevelExit();
		});
		EventManager.AddListener("OnLevelExit", levelExitDelegate);
	}
	
	private void OnLevelExit()
	{
		// Set all the alerts to time out
		foreach (AIAlerter alerter in MonoSingleton<AIAlertManager>.Instance.alertList)
		{
			// Zero is not the continuous sentinel, so even continuous alerters expire on their
			// next CheckTimeOut.
			alerter.timeOut = 0.0f;
		}

		// reset the internal alert list
		alertList.Clear();
	}
	
	private void Update()
	{
		foreach (AIAlerter alerter in alertList)
		{
			foreach (AIBrain brain in AIBrainManager.Instance.brainList)
			{
				if ((brain.alertTo & alerter.alertType) != 0)
				{
					bool	inAlertRadius = (alerter.radius == AIAlerter.ALERT_RADIUS_INFINITE);
					
					// use square dist to avoid a big expensive sqrt during the update loop.
					if (!inAlertRadius)
					{
						// Strict comparison: a radius of 2 alerts brains at squared distance below
						// 4, not at exactly 2 units.
						inAlertRadius = (brain.transform.position - alerter.transform.position).sqrMagnitude < (alerter.radius * alerter.radius);
					}
					
					if (inAlertRadius)
					{
						brain.Message_AlertMe(alerter);
					}
				}	
			}
		}
	}
	
	public void CreateNewAlerter(string description, Vector3 vPosition, AIAlerter.AlertType type, float radius, float time = AIAlerter.ALERT_TIME_CONTINUOUS, int alertLevel = (int)AIAlertManager.AlertLevels.AI_FullAlert)
	{
		if (alerterPrefab != null)
		{
			GameObject obj = SceneManager.ObjectPools.Instantiate(alerterPrefab, vPosition, Quaternion.identity, gameObject, false);
			if (obj)
			{
				AIAlerter alerter = obj.GetComponent<AIAlerter>();
				if (alerter != null)
				{
					alerter.alertType 		= type;
					alerter.radius 			= radius;
					alerter.timeOut			= time;
					alerter.alertLevel 		= alertLevel;
					alerter.alertDescription = description;
				}
				
				// Runs whenever the pool returned an object, even if it had no AIAlerter
				// component.
				SetGlobalAlertLevel(alertLevel);
			}
		}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
}
