using System;
using UnityEngine;

/// <summary>
/// Fades the letters of a HUD text in and out.
/// </summary>
public class HUD_AlphaTextFade : MonoBehaviour
{
	public Color LetterFade;
	public float AlphaDecay;

	public void SetTextColor(Color colour)
	{
		throw new NotImplementedException();
	}
}
