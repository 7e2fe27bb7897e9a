using System;
using UnityEngine;

/// <summary>
/// Places a HUD element at a normalised screen position (0,0 bottom left, 1,1 top right), in
/// pixels from the screen centre like the other 3D HUD placements; a layout index picks one of
/// its position settings.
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
	public HUDPositionSettings[] layouts = new HUDPositionSettings[0];

	public void InitialiseLayout(int index)
	{
		if (index >= 0 && index < layouts.Length)
		{
			normalisedPositionX = layouts[index].normalisedPositionX;
			normalisedPositionY = layouts[index].normalisedPositionY;
		}
		UpdatePosition();
	}

	public void LateUpdate()
	{
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		Vector3 position = transform.localPosition;
		position.x = (normalisedPositionX - 0.5f) * Screen.width;
		position.y = (normalisedPositionY - 0.5f) * Screen.height;
		transform.localPosition = position;
	}
}
