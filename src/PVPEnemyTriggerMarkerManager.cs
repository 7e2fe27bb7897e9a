using System;
using UnityEngine;

/// <summary>
/// Hands out the free PvP enemy markers of a level by usage.
/// </summary>
public class PVPEnemyTriggerMarkerManager : MonoSingletonAuto<PVPEnemyTriggerMarkerManager>
{
	public PVPEnemyTriggerMarker FindMeAMarker(PVPEnemyTriggerMarker.Usage usage)
	{
		throw new NotImplementedException();
	}
}
