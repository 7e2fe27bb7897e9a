using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the free PvP enemy markers of a level by usage.
/// </summary>
public class PVPEnemyTriggerMarkerManager : MonoSingletonAuto<PVPEnemyTriggerMarkerManager>
{
	/// <summary>A marker that no living brain holds, named for the usage where one is (any free
	/// one for Normal or when none is).</summary>
	public PVPEnemyTriggerMarker FindMeAMarker(PVPEnemyTriggerMarker.Usage usage)
	{
		HashSet<PVPEnemyTriggerMarker> taken = new HashSet<PVPEnemyTriggerMarker>();
		if (AIBrainManager.Instance != null)
		{
			foreach (AIBrain brain in AIBrainManager.Instance.brainList)
			{
				if (brain != null && !brain.isDead() && brain.pvpTriggerMarker != null)
				{
					taken.Add(brain.pvpTriggerMarker);
				}
			}
		}
		List<PVPEnemyTriggerMarker> free = new List<PVPEnemyTriggerMarker>();
		List<PVPEnemyTriggerMarker> matching = new List<PVPEnemyTriggerMarker>();
		foreach (PVPEnemyTriggerMarker marker in FindObjectsOfType<PVPEnemyTriggerMarker>())
		{
			if (taken.Contains(marker))
			{
				continue;
			}
			free.Add(marker);
			if (marker.name.IndexOf(usage.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
			{
				matching.Add(marker);
			}
		}
		List<PVPEnemyTriggerMarker> choice = (usage != PVPEnemyTriggerMarker.Usage.Normal && matching.Count > 0) ? matching : free;
		if (choice.Count == 0)
		{
			return null;
		}
		return choice[UnityEngine.Random.Range(0, choice.Count)];
	}
}
