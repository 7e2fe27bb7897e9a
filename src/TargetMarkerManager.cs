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
	}

	public bool PlayerTargetRecalculated;

	public static HashSet<TargetMarker> GetTargetMarkerList(TargetMarker.TargetType targetType)
	{
		throw new NotImplementedException();
	}

	public static TargetMarkerState GetTargetMarkerState(TargetMarker marker)
	{
		throw new NotImplementedException();
	}

	public void AddMarker(TargetMarker marker)
	{
		throw new NotImplementedException();
	}

	public void RemoveMarker(TargetMarker marker)
	{
		throw new NotImplementedException();
	}
}
