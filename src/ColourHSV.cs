using System;
using UnityEngine;

/// <summary>
/// A colour as hue, saturation and value.
/// </summary>
public class ColourHSV
{
	public float h;
	public float s;
	public float v;

	public void FromColour(Color colour)
	{
		throw new NotImplementedException();
	}

	public void ToColour(out Color colour)
	{
		throw new NotImplementedException();
	}
}
