/*
 * Size of a grid row or column: a value in pixels, a star share of the rest, or auto.
 */
using System;

[Serializable]
public struct UIGridLength
{
	public float Value;
	public UIGridUnitType GridUnitType;

	public UIGridLength(float value)
		: this(value, UIGridUnitType.Pixel)
	{
	}

	public UIGridLength(float value, UIGridUnitType gridUnitType)
	{
		Value = value;
		GridUnitType = gridUnitType;
	}
}
