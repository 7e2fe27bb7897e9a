/*
 * Plain struct that groups what is needed to place the player at a cover point: pose, cover and
 * view flags, animation choices, and the scene centre.
 */
using UnityEngine;

public struct PlayerCoverPointInitialisation
{
	public Vector3	position;
	public Quaternion	rotation;
	public bool		rightHandCover;
	public bool		standingCover;
	public bool		view1stPerson;
	public bool		noCover;
	public bool		inactivePlayer;
	public int		coverAnimType;
	public int		coverAnimTypeFemale;
	public RuntimeAnimatorController animController;
	public bool		movingCover;
	public bool		disablePlayerShadows;
	public Vector3	vSceneCentre;
	public bool		bForceFirstFrameRender;
	public bool		forceToDefaultWeapon;
}
