/*
 * Turns a 3D HUD object into a clickable button. Each frame it projects a renderer's world bounds
 * through the HUD camera into a screen rectangle and tests the cursor against it. A small
 * press/hold/release state machine then raises click, right-click, release and leave events. It
 * also plays matching timeline ranges on a spawned reaction object and swaps border sprites and
 * colours between up and down looks. A static list shared by every instance records which buttons
 * are under the cursor, and Start must run first so the up border values are captured.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public sealed class HUD_3DPressHandling : MonoBehaviour , IPauseable
{
    public enum HUDInteractType
    {
        Pressed ,
        Swiped
    }
    /// <summary>
    /// Shared by every instance: it holds each button whose press rectangle currently contains the
    /// cursor, so mouseOverButton reports true while the pointer is over any of them. Entries
    /// change only when an instance's inside/outside state flips, and are removed when the instance
    /// is disabled.
    /// </summary>
    private static List<HUD_3DPressHandling> mouseOverList = new List<HUD_3DPressHandling>();
    public static bool mouseOverButton() {
        return (mouseOverList.Count > 0);
    }

    public GameObject pressReactPrefab;
    private GameObject pressReactObj;
    /// <summary>
    /// Taken from the spawned reaction object; while null, ActivateRange plays nothing.
    /// </summary>
    private ZALVATIA.TimelineController pressReactTimeline;

    /// <summary>
    /// Timeline range names on the reaction object, played for press, drag-off, release inside and
    /// idle.
    /// </summary>
    public string buttonPressRange = "ButtonPress";
    public string buttonFailRange = "ButtonFail";
    public string buttonSuccessRange = "ButtonSuccess";
    public string buttonOffRange = "ButtonOff";

    public float swipeDistanceNormalised = 0.5f;
    public float swipeTimeSeconds = 1f;
    public bool disableOnPause = true;
    public GameObject pressExtentsObject;
    private Rect screenBounds;

    private bool buttonPressedOnTarget = false;
    /// <summary>
    /// Screen-space rectangle with a top-left origin, rebuilt each frame by UpdateScreenBounds. It
    /// stays zero-sized, so Contains is false, until both the extents object and the HUD camera
    /// exist.
    /// </summary>
    private Rect pressRect = new Rect(0 , 0 , 0 , 0);

    private Camera HUDCamera = null;

    public event Action<HUD_3DPressHandling> onClickEvent;
    public event Action<HUD_3DPressHandling> onClickRightEvent;
    public event Action<HUD_3DPressHandling> onReleaseEvent;
    public event Action<HUD_3DPressHandling> onLeaveEvent;
    public event Action<HUD_3DPressHandling> onSwipeEvent;
    public bool debugDrawExtents = false;

    /// <summary>
    /// Inside state for this frame and the last one; Update uses the pair to detect entering and
    /// leaving.
    /// </summary>
    public bool mouseInPressRect = false;
    public bool previousFramemouseInPressRect = false;

    public bool updateBorders = false;

    public bool isPaused = false;

    /// <summary>
    /// Sets the flag that Update checks first. With disableOnPause the whole object is deactivated,
    /// which also runs OnDisable and drops it from the shared mouse-over list.
    /// </summary>
    public void OnPause(bool doPause)
	{
		isPaused = doPause;
		
		if (disableOnPause == true)
		{
			// Deactivate when paused.
			gameObject.SetActive(!doPause);
		}
	}

	private HUD_BorderDrawer hudBorder;

    public UIBorder BorderPressed0;
    public UIBorder BorderPressed1;
    
    Color BorderPressed0_Col_Up;
    Color BorderPressed0_Col_Down;
    
    Color BorderPressed1_Col_Up;
    Color BorderPressed1_Col_Down;
    
	string hudBorderUp = string.Empty;
	string hudBorderDown = string.Empty;
    /// <summary>
    /// Clears every subscriber list when the object is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        ResetAllEvents();
    }

	public void ResetAllEvents()
	{
		onClickEvent = null;
        onClickRightEvent = null;
		onReleaseEvent = null;
		onLeaveEvent = null;
		onSwipeEvent = null;
	}

    /// <summary>
    /// Adding when already present and removing when absent both do nothing, so the shared list
    /// never holds duplicates.
    /// </summary>
    private void UpdateOverList(bool Add)
    {
        if(mouseOverList.Contains(this))
        {
            if (Add == false)
            {
                mouseOverList.Remove(this);
            }
        } 
        else if(Add == true)
        {
            mouseOverList.Add(this);
        }

    }


	// Use this for initialization
	void Start () 
	{
        // Borders are read before the reaction object spawns; UpdateBorders relies on the up/down
        // values captured here.
        InitBorders();
        InitPressReactObject();
	}


    void InitPressReactObject()
    {
        //Setup the press reaction.
        if (pressReactPrefab != null && pressReactObj == null)
        {
            pressReactObj = GameObject.Instantiate(pressReactPrefab);
            if (pressReactObj)
            {
                pressReactObj.transform.parent = transform;
                pressReactObj.transform.position = Vector3.zero;
                pressReactObj.transform.localPosition = Vector3.zero;
                pressReactObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                pressReactTimeline = pressReactObj.GetComponent<ZALVATIA.TimelineController>();
                ActivateRange(buttonOffRange, buttonOffRange, true, "InitPressReactObject");
            }
        }
    }

    void OnDisable()
    {
        UpdateOverList(false);
    }

	// Update is called once per frame
	void Update () 
	{
		if(isPaused == true)
		{
			return;	
		}
		Vector3 mousePos = Input.mousePosition;
		// Unity reports the cursor with a bottom-left origin; flipping y puts it in the same
		// top-left space as pressRect.
		mousePos.y = Screen.height - mousePos.y;

        // The camera is looked up by name every frame until one is found; without it the press
        // rectangle is never updated.
        if (!HUDCamera && GameObject.Find("3DHUDCamera") != null)
        {
            HUDCamera = GameObject.Find("3DHUDCamera").GetComponent<Camera>();
        }


        UpdateScreenBounds();
        mouseInPressRect = pressRect.Contains(mousePos);

        // Update the overList
        if (mouseInPressRect != previousFramemouseInPressRect)
        {
            UpdateOverList(mouseInPressRect);
        }

		//mouse is down
		if(Input.GetMouseButtonDown(0) == true)
		{
			if(mouseInPressRect == true)
			{
				buttonPressedOnTarget = true;
				OnClick();
			}
			else
			{
				buttonPressedOnTarget = false;
			}
		}
		else if(Input.GetMouseButton(0) == false)
		{
			//Mouse is up.
			if(buttonPressedOnTarget == true && mouseInPressRect == true)
			{
				OnRelease();
			}
			else if(buttonPressedOnTarget == true)
			{
				OnLeave();
			}
			buttonPressedOnTarget = false;
		}
		else if(Input.GetMouseButton(0) == true)
		{
			//Holding down the button.
			if(buttonPressedOnTarget == true && mouseInPressRect == false && previousFramemouseInPressRect == true)
			{
				OnLeave();
			}
			else if(buttonPressedOnTarget == true && mouseInPressRect == true && previousFramemouseInPressRect == false)
			{
				OnClick(false);
			}
		}

        //mouse is down
        if (Input.GetMouseButtonDown(1) == true)
        {
            if (mouseInPressRect == true)
            {
                OnClickRight(true);
            }
        }


		// Must stay last: the held-button branch above compares against last frame's value.
		previousFramemouseInPressRect = mouseInPressRect;


	}



    /// <summary>
    /// Plays range on the reaction timeline; with allowRetrigger false it skips a range that is
    /// already active. If the timeline is missing or range is empty, it retries once with
    /// fallbackRange and an empty fallback, so the recursion stops there. For example, an empty
    /// buttonPressRange plays buttonOffRange instead, but with no timeline nothing plays.
    /// </summary>
    void ActivateRange(string range, string fallbackRange, bool allowRetrigger = true, string sourceID = "")
    {
        Debug.Log("3DPressHandling ActivateRange " + sourceID + " '" + range + "' fallback '" + fallbackRange + "' Allow Retrigger " + allowRetrigger.ToString());

        if (pressReactTimeline && range != string.Empty)
        {
            if(allowRetrigger || pressReactTimeline.ActiveRange == null || pressReactTimeline.ActiveRange.identifier != range)
            {
                // Default at the moment is that we allow it to retrigger.
                pressReactTimeline.PlayRange(range, false);
            }
        }
        else if (fallbackRange != string.Empty)
        {
            ActivateRange(fallbackRange, string.Empty, allowRetrigger, sourceID+"FallBack");
        }
    }

    public void ForceDeactivate()
    {
        ActivateRange(buttonOffRange, buttonOffRange, true, "ForceDeactivate");
    }

    /// <summary>
    /// Shows the pressed state. Borders go to their down look, onClickEvent is raised unless
    /// sendClickEvent is false, and the reaction object's scale is reset to 1 before the press
    /// range plays, falling back to the off range.
    /// </summary>
    void OnClick(bool sendClickEvent = true)
    {
        UpdateBorders(true);

        if (onClickEvent != null && sendClickEvent == true)
        {
            // Event happens.
            onClickEvent(this);
        }
        if (pressReactObj != null)
        {
            // Restart the animation manually because it's irritating me.
            pressReactObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        ActivateRange(buttonPressRange, buttonOffRange);
    }

    void OnClickRight(bool sendClickEvent = true)
    {
        UpdateBorders(true);

        if (onClickRightEvent != null)
        {
            // Event happens.
            onClickRightEvent(this);
        }
        if (pressReactObj != null)
        {
            // Restart the animation manually because it's irritating me.
            pressReactObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        ActivateRange(buttonPressRange, buttonOffRange);
    }

    /// <summary>
    /// Restores the up borders and plays the fail range without retriggering, so a leave while that
    /// range is active does not restart it.
    /// </summary>
    void OnLeave()
    {
        UpdateBorders(false);

        if (onLeaveEvent != null)
        {
            onLeaveEvent(this);
        }
        ActivateRange(buttonFailRange, buttonOffRange, false, "OnLeave");
    }

    /// <summary>
    /// A successful release restores the borders, raises onReleaseEvent and plays the success range
    /// without retriggering.
    /// </summary>
    void OnRelease()
    {
        UpdateBorders(false);

        if (onReleaseEvent != null)
        {
            onReleaseEvent(this);
        }
        ActivateRange(buttonSuccessRange, buttonOffRange, false, "OnRelease(No Event)");
    }

    void OnSwipe()
    {
        if (onSwipeEvent != null)
        {
            onSwipeEvent(this);
        }
    }

    /// <summary>
    /// Projects the bounds of the extents object's renderer through the HUD camera. Screen y grows
    /// upward, so the two y values are flipped and swapped to make minPos the top edge. With
    /// Screen.height 1080, min at y 100 and max at y 300 give top 780 and bottom 980, which is a
    /// rect at y 780 with height 200.
    /// </summary>
    void UpdateScreenBounds()
    {
        if (pressExtentsObject && HUDCamera)
        {
            Renderer extentsRender = pressExtentsObject.GetComponent<Renderer>();
            Vector3 min = new Vector3(extentsRender.bounds.min.x, extentsRender.bounds.min.y, extentsRender.bounds.min.z);
            Vector3 max = new Vector3(extentsRender.bounds.max.x, extentsRender.bounds.max.y, extentsRender.bounds.max.z);

            Vector3 minPos = HUDCamera.WorldToScreenPoint(min);
            Vector3 maxPos = HUDCamera.WorldToScreenPoint(max);

            float y = Screen.height - minPos.y;
            minPos.y = Screen.height - maxPos.y;
            maxPos.y = y;

            pressRect.Set(minPos.x, minPos.y, maxPos.x - minPos.x, maxPos.y - minPos.y);
        }
    }

    void InitBorders()
    {
        // The sprite and colours are captured only when updateBorders is set; the down sprite is
        // the up sprite name with "_Down" appended.
        if (updateBorders)
        {
            hudBorder = GetComponent<HUD_BorderDrawer>();
            if (hudBorder)
            {
                hudBorderUp = hudBorder.AtlasSprite;
                hudBorderDown = hudBorder.AtlasSprite + "_Down";
            }

            if (BorderPressed0 != null)
            {
                BorderPressed0_Col_Up = BorderPressed0.Colour;
                // The down colour brightens each channel by 0.2 and keeps alpha, so (0.5, 0.5,
                // 0.5, 1) becomes (0.7, 0.7, 0.7, 1).
                BorderPressed0_Col_Down = new Color(BorderPressed0_Col_Up.r + 0.2f, BorderPressed0_Col_Up.g + 0.2f, BorderPressed0_Col_Up.b + 0.2f, BorderPressed0_Col_Up.a);
            }

            if (BorderPressed1 != null)
            {
                BorderPressed1_Col_Up = BorderPressed1.Colour;
                BorderPressed1_Col_Down = new Color(BorderPressed1_Col_Up.r + 0.2f, BorderPressed1_Col_Up.g + 0.2f, BorderPressed1_Col_Up.b + 0.2f, BorderPressed1_Col_Up.a);
            }
        }
    }

    /// <summary>
    /// Switches each configured border between its captured down and up appearance; null borders
    /// are left alone.
    /// </summary>
    void UpdateBorders(bool pressed)
    {
        if (hudBorder)
        {
            hudBorder.AtlasSprite = (pressed == true)? hudBorderDown : hudBorderUp;
        }

        if (BorderPressed0 != null)
        {
            BorderPressed0.Colour = (pressed == true)? BorderPressed0_Col_Down : BorderPressed0_Col_Up;
        }

        if (BorderPressed1 != null)
        {
            BorderPressed1.Colour = (pressed == true) ? BorderPressed1_Col_Down : BorderPressed1_Col_Up;
        }
    }


}
