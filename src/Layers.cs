/*
 * Names Unity layer indices, so a value can form a layer mask as 1 << value.
 */
using UnityEngine;

public enum Layers
{
	Default = 0,
	TransparentFX = 1,
	IgnoreRaycast = 2,
	BuiltIn_3 = 3,	
	Water = 4,
	BuiltIn_5 = 5,
	BuiltIn_6 = 6,
	BuiltIn_7 = 7,
	User_Player = 8,
	User_Enemy = 9,
	User_Weapon = 10,
	User_Projectile = 11,
	User_CarSurface = 12,
    User_EPSUI = 13,
    User_HUD = 14,
	User_ShadowReceive = 15,
	User_ThrownWeapons = 16,
	User_DestroySurface = 17,
	User_Bullet_PassThrough = 18,
	/// <summary>
	/// 31 is Unity's highest layer index.
	/// </summary>
	User_UI3D = 31,
	// Names that the dialogs use: Unity's built-in UI layer, and the 3D layer drawn over the UI.
	UIDefault = BuiltIn_5,
	ThreeDCameraOverUI = User_UI3D,
}
