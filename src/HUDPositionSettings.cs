using UnityEngine;
using System;

/// <summary>
/// Simple class to store positional information
/// </summary>
[Serializable]
public class HUDPositionSettings
{
	#region screenspace positional members
	
	/// <summary>
	/// The normalised position across the screen (x)
    /// Bottom left is 0,0
    /// Top Right is 1,1
	/// </summary>
	public float normalisedPositionX = 0.0f;
	
	/// <summary>
	/// The normalised position across the screen (y)
    /// Bottom left is 0,0
    /// Top Right is 1,1
	/// </summary>
	public float normalisedPositionY = 0.0f;

    /// <summary>
    /// the normalised scale of the text object, where fScale* values are actual dimensions
    /// </summary>
    public float normalisedScale = 0.0f;

    public HUD_3DHUDPositioner.LCR PositioningLCR = HUD_3DHUDPositioner.LCR.Centre;
    public HUD_3DHUDPositioner.TMB PositioningTMB = HUD_3DHUDPositioner.TMB.Middle;

    #endregion 
}
