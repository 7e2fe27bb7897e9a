/*
 * Base for HUD text elements. It holds a string and writes it, with a normal or low colour, into
 * every child text component, either custom text blocks or TextMeshes. TextUpdate skips the write
 * when the string equals the last one written, and subclasses react through StringChanged after
 * each write.
 */
using UnityEngine;
using System;

public class HUD_3DTextBase : HUD_TimelineController 
{
    public string textString;

    [NonSerialized]
    public bool lowValue = false;

    [NonSerialized]
    public string previousTextString = "FORCE A CHANGE WITH A WRONG STRING";

    public Color colorNormal = Color.white;
    public Color colorLow = Color.red;

    public bool useColors = true;
    public bool useStringChangeCheck = true;
    public bool useShadowCheck = true;

    public bool useTextBlockText = false;

	/// <summary>
	/// Writes the initial text and colours as soon as the element starts, whether or not it is
	/// showing.
	/// </summary>
	protected override void Start () 
	{
        HandleStringChange();
	}

    /// <summary>
    /// Runs only while showing; with useStringChangeCheck off, it rewrites on every call.
    /// </summary>
    protected virtual void TextUpdate()
    {
        if (IsShowing)
        {
            bool needUpdate = true;
            if (useStringChangeCheck == true)
            {
                needUpdate = (string.Compare(previousTextString, textString) != 0);
            }

            if (needUpdate)
            {
                HandleStringChange();
            }
        }
    }

    public virtual void StringChanged()
    {

    }

    public void SetText(string newTextString, bool forceUpdate = false)
    {
        textString = newTextString;
        if (forceUpdate)
        {
            HandleStringChange();
        }
    }

    void HandleStringChange_TextBlock()
    {
        // Passing true includes inactive children. With useShadowCheck on, names containing SHADOW
        // in any case keep their colour. A colour is written, and mirrored to a fade component,
        // only when it differs.
        UITextBlockCustom[] textBlocks = gameObject.GetComponentsInChildren<UITextBlockCustom>(true);

        foreach (UITextBlockCustom currText in textBlocks)
        {
            currText.Text = textString;

            string name = currText.name.ToUpper();

            if (useColors == true)
            {
                bool skip = false;
                if(useShadowCheck)
                {
                    skip = name.Contains("SHADOW");
                }
                if(skip == false)
                {
                    Color col = this.colorNormal;
                    if (lowValue)
                    {
                        col = colorLow;
                    }
                    
                    if (currText.FontColour != col)
                    {
                        currText.FontColour = col;

                        HUD_AlphaTextFade textFade = currText.GetComponent<HUD_AlphaTextFade>();
                        if (textFade)
                        {
                            textFade.SetTextColor(col);
                        }
                    }
                }
            }
            currText.Refresh();
        }
    }

    void HandleStringChange_TextMesh()
    {
        TextMesh[] textMeshes = gameObject.GetComponentsInChildren<TextMesh>(true);

        foreach (TextMesh currText in textMeshes)
        {
            currText.text = textString;

            string name = currText.name.ToUpper();

            if (useColors == true)
            {
                bool skip = false;
                if(useShadowCheck)
                {
                    skip = name.Contains("SHADOW");
                }
                if(skip == false)
                {
                    // Renderer.material gives this renderer its own material instance, so the
                    // colour change does not reach other meshes sharing the material.
                    Material material = currText.GetComponent<Renderer>().material;

                    if (lowValue)
                    {
                        material.color = colorLow;
                    }
                    else
                    {
                        material.color = colorNormal;
                    }
                }
            }
        }        
    }

    void HandleStringChange()
    {
        // Records the string before writing, so TextUpdate calls made afterwards treat it as
        // current.
        previousTextString = textString;

        if (useTextBlockText)
        {
            HandleStringChange_TextBlock();
        }
        else
        {
            HandleStringChange_TextMesh();
        }

        StringChanged();
    }

    public override void Show(bool bShow = true)
    {
        base.Show(bShow);
    }
}
