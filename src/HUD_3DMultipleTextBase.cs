/*
 * Writes an array of strings into this object's child text components, pairing string i with the
 * i-th UITextBlockCustom or TextMesh found among the children, inactive ones included, and tints
 * each one with the normal or low colour. Start sizes the history array and pushes the strings
 * once, TextUpdate pushes them again while the element is showing, and SetText can push them at
 * once. Each push first records the strings in previousTextStrings and ends by calling
 * StringChanged.
 */
using UnityEngine;

public class HUD_3DMultipleTextBase : HUD_3DTextBase
{
	public string[] textStrings;
	[System.NonSerialized]
	public string[] previousTextStrings;
	
	protected override void Start()
	{
		previousTextStrings = new string[textStrings.Length];
		HandleStringChange();
	}
	
	protected override void TextUpdate()
	{
		if (IsShowing == false) return;
		
		bool textHasChanged = true;
		if (useStringChangeCheck) {
			for (int i = 0; i < textStrings.Length; ++i) {
				textHasChanged = textHasChanged || (System.String.Compare(previousTextStrings[i], textStrings[i]) != 0);
			}
		}
		
		if (textHasChanged) {
			HandleStringChange();
		}
	}
	
	/// <summary>
	/// Only stores the string; unless forceUpdate is set, it reaches the component on a later
	/// TextUpdate, and only while the element is showing. An index outside textStrings throws.
	/// </summary>
	public void SetText(int i, string newTextString, bool forceUpdate=false)
	{
		textStrings[i] = newTextString;
		if (forceUpdate) HandleStringChange();
	}
	
	// Manage textBlock strings
	private void HandleStringChange_TextBlock()
	{
		UITextBlockCustom[] tb = gameObject.GetComponentsInChildren<UITextBlockCustom>(true);
		for (int i = 0; i < textStrings.Length; ++i) {
			// Strings beyond the number of child components found are kept in the array but shown
			// nowhere.
			if (tb.Length > i) {
				tb[i].Text = textStrings[i];

				//change the color according to what this object is named
				string objectLower = tb[i].name.ToUpper();
				
				if (useColors){
					bool isShadow = false;
					if (useShadowCheck)
						isShadow = objectLower.Contains("SHADOW");
					
					if (isShadow == false) {
						Color baseColor = colorNormal;
						if (lowValue) baseColor = colorLow;
						
						// The colour is written, and passed to any HUD_AlphaTextFade, only when it
						// differs; Refresh below still runs for every block whenever useColors is
						// on.
						if (tb[i].FontColour != baseColor)
						{
							tb[i].FontColour = baseColor;
							HUD_AlphaTextFade fade = tb[i].GetComponent<HUD_AlphaTextFade>();
							if (fade)
								fade.SetTextColor(baseColor);
						}
					}
					tb[i].Refresh();
				}
			}
		}
	}
	
	// Manage textMesh strings
	private void HandleStringChange_TextMesh()
	{
		TextMesh[] tb = gameObject.GetComponentsInChildren<TextMesh>(true);
		for (int i = 0; i < textStrings.Length; ++i) {
			if (tb.Length > i) {
				tb[i].text = textStrings[i];
		
				//change the color according to what this object is named
				string objectLower = tb[i].name.ToUpper();
				
				if (useColors) {
					bool isShadow = false;
					if (useShadowCheck) {
						isShadow = objectLower.Contains("SHADOW");
					}
					
					if (isShadow == false) {
						// Reading Renderer.material gives the renderer its own material instance,
						// so the tint affects only this TextMesh.
						Material _material = tb[i].GetComponent<Renderer>().material;
						if (lowValue) {
							_material.color = colorLow;
						} else {
							_material.color = colorNormal;
						}
					}
				}
			}
		}
	}
	
	// choose which control to use to set the text
	private void HandleStringChange()
	{
		// The history array is reallocated when textStrings has changed length since Start, so the
		// copy loop stays in range.
		if (previousTextStrings == null || previousTextStrings.Length != textStrings.Length) {
			previousTextStrings = new string[textStrings.Length];
		}
		for (int i = 0; i < textStrings.Length; ++i) {
			previousTextStrings[i] = textStrings[i];
		}
		if (useTextBlockText)
			HandleStringChange_TextBlock();
		else
			HandleStringChange_TextMesh();

        StringChanged();
	}

    public override void Show(bool bShow=true)
    {
        base.Show(bShow);
    }
}
