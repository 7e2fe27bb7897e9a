/*
 * Draws a prompt string as a full-width label near the top of the screen. While useFlash is set it
 * blinks, visible for flashOn seconds and hidden for flashOff seconds, and Show restarts the cycle
 * in its visible phase.
 */
using UnityEngine;
using System;

public sealed class HUD_PromptText : HUD_ElementBase
{ 

	public string guiPromptText = "";	//ios prompts
	public float flashTimer = 0.0f;
	public GUIStyle guiPromptTextStyle = new GUIStyle();
	
	public bool useFlash = true;
	public float flashOn = 0.3f;
	public float flashOff = 0.3f;
	//normalised height of prompt text eg 0.5 is half the screen height
	public float promptHeightNormalised = .2f;


	protected override void Start () 
	{
		base.Start ();
		flashTimer = flashOn;
	}  
	
  	public void OnDestroy() 
	{

	}

	public void ResetFlash(bool Useflash)
	{
		flashTimer = flashOn;
		useFlash = Useflash;
	}
	
	private void Update() 
	{
		if (useFlash)
		{
			// The timer runs from flashOn down past zero to -flashOff, then restarts; the text
			// shows only while it is positive, so stopping the flash during the off phase keeps it
			// hidden.
			flashTimer -= Time.deltaTime;
			if (flashTimer < -flashOff) 
            {
				flashTimer = flashOn;
            }
		}
    }

    public void PerformOnGUI()
	{
		GUI.depth = 0;
	
		if ( ! enabled || ! gameObject.activeInHierarchy || ! IsShowing )
            return;

        if (guiPromptText != String.Empty && flashTimer > 0.0f)
        {

        	
        	int textWidth = Screen.width;
        	int textHeight = (int)(Screen.height * promptHeightNormalised);

			// Example: Screen.height 1000 and 0.2 give a 200-pixel-high band starting at y 100.
			Rect rect = new Rect(Screen.width/2 - textWidth/2, textHeight - textHeight / 2, textWidth, textHeight);

            GUI.Label(rect, guiPromptText, guiPromptTextStyle);
        }
	}      
	
	public override void Show(bool bShow = true)
	{
		base.Show(bShow);
		ResetFlash(true);
	}
}
