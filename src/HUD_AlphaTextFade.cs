using System;
using UnityEngine;

/// <summary>
/// Fades the letters of a HUD text: the alpha of LetterFade drops by AlphaDecay each second and
/// the colour is put on the text block.
/// </summary>
public class HUD_AlphaTextFade : MonoBehaviour
{
	public Color LetterFade = Color.white;
	public float AlphaDecay;

	/// <summary>Takes the text's new colour and keeps the alpha of the fade.</summary>
	public void SetTextColor(Color colour)
	{
		LetterFade = new Color(colour.r, colour.g, colour.b, LetterFade.a);
		ApplyColour();
	}

	public void Update()
	{
		if (AlphaDecay > 0.0f && LetterFade.a > 0.0f)
		{
			LetterFade.a = Mathf.Max(0.0f, LetterFade.a - AlphaDecay * Time.deltaTime);
			ApplyColour();
		}
	}

	private void ApplyColour()
	{
		UITextBlock textBlock = GetComponent<UITextBlock>();
		if (textBlock != null)
		{
			textBlock.FontColour = LetterFade;
		}
	}
}
