/*
 * Holds inspector-set options for a cover point, plus two runtime-only fields, the player
 * reference and an activation flag, that Unity leaves unserialized.
 */
using UnityEngine;
using System;

public sealed class CoverPointPositioner : MonoBehaviour
{
	[NonSerialized]
	public Player playerObj;
	[NonSerialized]
	public bool playerActivated;

	public bool rightHandCover;
	public bool standingCover;
	public bool noCover;
	public bool view1stPerson;
	public bool inactivePlayer;
	public int coverAnimType;
	public int coverAnimTypeFemale = -1;
	public bool forceFirstFrameRender;
	public bool forceToDefaultWeapon;
	public bool usePlayerActivationTime;

	public float activatePlayerNormalisedTime = 0.75f;

	/// <summary>
	/// Starts each instance with no player and not activated.
	/// </summary>
	public CoverPointPositioner()
    {
        playerActivated = false;
        playerObj = null;
    }

    public float GetActivatePlayerNormalisedTime()
    {
		// Clamps the inspector value into 0..1, so 1.3 is returned as 1 and -0.2 as 0.
		return Mathf.Clamp(activatePlayerNormalisedTime, 0f, 1f);
	}
}
