using UnityEngine;

/// <summary>
/// A place in a PvP level where an enemy of a given usage enters, and the direction it enters
/// from.
/// </summary>
public class PVPEnemyTriggerMarker : MonoBehaviour
{
	public enum Usage
	{
		Normal,
		Melee,
		MidRange,
		Ranged,
	}

	public enum EntryDirection
	{
		FromLeft,
		FromRight,
		PopUp,
	}

	public EntryDirection entryDirection;
	public bool nearScreenEdge;
}
