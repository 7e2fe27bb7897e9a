/*
 * Converts between RGB colours and hue, saturation and value, with hue in degrees; FromColour
 * ignores alpha and ToColour always gives alpha 1.
 */
using UnityEngine;

/// <summary>
/// A colour as hue, saturation and value.
/// </summary>
public class ColourHSV
{
	public float h;
	public float s;
	public float v;

	// Hue is in degrees (0 to 360), saturation and value from 0 to 1.
	public void FromColour(Color colour)
	{
		float max = Mathf.Max(colour.r, Mathf.Max(colour.g, colour.b));
		float min = Mathf.Min(colour.r, Mathf.Min(colour.g, colour.b));
		float delta = max - min;
		v = max;
		s = (max > 0.0f) ? delta / max : 0.0f;
		if (delta <= 0.0f)
		{
			h = 0.0f;
		}
		else if (max == colour.r)
		{
			// Orange (1, 0.5, 0) has max 1 and delta 1, so v is 1, s is 1 and h is 60 × 0.5 = 30;
			// ToColour maps that back to sector 0 with t 0.5.
			h = 60.0f * ((colour.g - colour.b) / delta);
		}
		else if (max == colour.g)
		{
			h = 60.0f * ((colour.b - colour.r) / delta + 2.0f);
		}
		else
		{
			h = 60.0f * ((colour.r - colour.g) / delta + 4.0f);
		}
		if (h < 0.0f)
		{
			h += 360.0f;
		}
	}

	public void ToColour(out Color colour)
	{
		float hue = Mathf.Repeat(h, 360.0f) / 60.0f;
		float sat = Mathf.Clamp01(s);
		float val = Mathf.Clamp01(v);
		// Mathf.Repeat keeps hue from 0 up to 6, so sector 5 takes the default case, and each
		// sector puts val, p, q or t on the channels.
		int sector = (int)hue;
		float f = hue - sector;
		float p = val * (1.0f - sat);
		float q = val * (1.0f - sat * f);
		float t = val * (1.0f - sat * (1.0f - f));
		switch (sector)
		{
		case 0: colour = new Color(val, t, p, 1.0f); break;
		case 1: colour = new Color(q, val, p, 1.0f); break;
		case 2: colour = new Color(p, val, t, 1.0f); break;
		case 3: colour = new Color(p, q, val, 1.0f); break;
		case 4: colour = new Color(t, p, val, 1.0f); break;
		default: colour = new Color(val, p, q, 1.0f); break;
		}
	}
}
