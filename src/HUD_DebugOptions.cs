using UnityEngine;

/// <summary>
/// Gameplay debug and tuning options: aiming, foot clamping, gun adjustment, auto play and
/// debug fire flags.
/// </summary>
public class HUD_DebugOptions : MonoSingleton<HUD_DebugOptions>
{
	public bool IsShowing;
	public bool forceAimMode;
	public float aimRaycastSpread;
	public bool strictBottomRowAiming;
	public bool useFootClamping;
	public bool ikPropBoneOffset;
	public bool useGunAdjust;
	public bool autoPlay;
	public float tapPressCoverDelay;
	public bool debugGunFree;
	public bool debugProjectiles;
}
