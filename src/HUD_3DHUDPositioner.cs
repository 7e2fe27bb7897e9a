using System;
using UnityEngine;

/// <summary>
/// Places a HUD element at a screen anchor or at a normalised screen position.
/// </summary>
public class HUD_3DHUDPositioner : MonoBehaviour
{
	public enum LCR
	{
		Centre,
	}

	public enum TMB
	{
		Middle,
	}

	public float normalisedPositionX;
	public float normalisedPositionY;

	public void InitialiseLayout(int index)
	{
		throw new NotImplementedException();
	}
}
