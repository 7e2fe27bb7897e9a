using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The registry of target markers: the markers of a target type and the state of each marker.
/// </summary>
public class TargetMarkerManager : MonoSingletonAuto<TargetMarkerManager>
{
	public enum TargetMarkerState
	{
		Active,
		Inactive,
	}

	public bool PlayerTargetRecalculated;

	private HashSet<TargetMarker> markers = new HashSet<TargetMarker>();

	/// <summary>The registered markers whose target type is one of the given types.</summary>
	public static HashSet<TargetMarker> GetTargetMarkerList(TargetMarker.TargetType targetType)
	{
		HashSet<TargetMarker> result = new HashSet<TargetMarker>();
		foreach (TargetMarker marker in Instance.markers)
		{
			if (marker != null && (marker.targetType & targetType) != 0)
			{
				result.Add(marker);
			}
		}
		return result;
	}

	/// <summary>Active while the marker is registered and its enemy (if any) lives.</summary>
	public static TargetMarkerState GetTargetMarkerState(TargetMarker marker)
	{
		if (marker == null || !Instance.markers.Contains(marker))
		{
			return TargetMarkerState.Inactive;
		}
		EnemyBaseController enemy = marker.GetEnemyController();
		if (enemy != null && enemy.IsDead())
		{
			return TargetMarkerState.Inactive;
		}
		return TargetMarkerState.Active;
	}

	public void AddMarker(TargetMarker marker)
	{
		markers.Add(marker);
		marker.inActiveList = true;
	}

	public void RemoveMarker(TargetMarker marker)
	{
		markers.Remove(marker);
		marker.inActiveList = false;
	}
}
