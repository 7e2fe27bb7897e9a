/*
 * Turns a 3D HUD object into a clickable screen button. It projects a renderer's world bounds
 * through the 3DHUDCamera into a screen rectangle and tests the mouse against it every frame. A
 * mouse-down inside fires OnPress. OnRelease fires on mouse-up, or as soon as a held press drags
 * out of the rectangle. Both notify subscribers and play named ranges on a TimelineController.
 * Toggle buttons flip a down state and switch off the toggle members of their group, and a static
 * list shared by every instance tracks which buttons the mouse is over.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class HUD_PressHandlingSimple : MonoBehaviour, IPauseable
{ 
	public GameObject pressReactPrefab = null;
	private  GameObject pressReactObj;
	
	public string buttonPressRange = "ButtonPress";
	public string buttonReleaseRange = "ButtonRelease";
	public string buttonOffRange = "ButtonOff";
	/// <summary>
	/// Empty by default, so pressing a toggle down plays no range until a name is set, because
	/// PressToggleButton passes no fallback to ActivateRange.
	/// </summary>
	public string buttonToggleDownRange = string.Empty;
	public ZALVATIA.TimelineController pressReactTimeline = null;
	
	public bool isToggleType = false;
	public bool toggleDown = false;
	/// <summary>
	/// Only members with isToggleType set are switched off when this button goes down; if this
	/// button is in its own list the call does nothing, since its toggleDown is still false at that
	/// moment.
	/// </summary>
	public List<HUD_PressHandlingSimple> toggleGroup = new List<HUD_PressHandlingSimple>();
	
	public GameObject activeStateObject;
	public List<Material> activeStateMaterials = new List<Material>();
	
	/// <summary>
	/// Set by a mouse-down inside pressRect and cleared as soon as the release fires, so each press
	/// yields at most one OnRelease.
	/// </summary>
	private bool buttonPressedOnTarget = false;
	
	public event Action<HUD_PressHandlingSimple> onPressEvent;
	public event Action<HUD_PressHandlingSimple> onReleaseEvent;
	
	public GameObject pressExtentsObject;
	/// <summary>
	/// Screen rectangle with a top-left origin (y grows downward), refreshed by UpdateScreenBounds;
	/// it keeps its last value, initially all zero, while the camera or the extents object is
	/// missing.
	/// </summary>
	private Rect pressRect = new Rect();
	
	/// <summary>
	/// Shared by all instances and kept free of duplicates; mouseOverButton reports whether the
	/// mouse is over any button at all.
	/// </summary>
	private static List<HUD_PressHandlingSimple> mouseOverList = new List<HUD_PressHandlingSimple>();
	
	public static bool mouseOverButton()
	{
		return (mouseOverList.Count > 0);
	}
		
	private Camera HUDCamera = null;
	
	public bool mouseInPressRect = false;
	public bool previousFramemouseInPressRect = false;
	
	public bool isPaused = false;
	public bool disableOnPause = true;
	
	/// <summary>
	/// When disableOnPause is set, deactivating the object also runs OnDisable, which drops it from
	/// mouseOverList.
	/// </summary>
	public void OnPause(bool doPause)
	{
		isPaused = doPause;
		if(disableOnPause)
		{
			this.gameObject.SetActive(!doPause);
		}
	}
	
	public void OnDestroy() 
	{
		onPressEvent = null;
		onReleaseEvent = null;
	}
	
	/// <summary>
	/// Drops every subscriber and forces a down toggle back off, which plays the off range unless
	/// the timeline sits on Disabled; it then shows the unselectable material.
	/// </summary>
	public void ResetAllEvents()
	{
		onPressEvent = null;
		onReleaseEvent = null;
		if(toggleDown)
		{
			ToggleButtonOff(true);
		}
		else
		{
			toggleDown = false;
		}
		
		SetSelectableMaterialState(false);
	}
	
	private void UpdateOverList(bool Add)
	{
		// Adds only when absent and removes only when present, so repeated calls with the same
		// flag leave the list unchanged.
		bool found = mouseOverList.Contains(this);
		
		if(found)
		{
			if(Add)
			{
				//already got it
				return;
			}
			
			//remove it
			mouseOverList.Remove(this);
		}
		else
		{
			//add it
			if(Add)
			{
				mouseOverList.Add(this);
			}
		}
	}
	
	private void Start () 
	{
		InitPressReactObject();
		// The button shows the selectable material only if something subscribed to onPressEvent
		// before Start ran.
		SetSelectableMaterialState(onPressEvent != null);
	}
	
	private void InitPressReactObject()
	{
		// The prefab is instantiated once; the copy is parented here with its position reset and
		// unit scale, its TimelineController becomes pressReactTimeline, and it starts on the off
		// range.
		if(pressReactPrefab != null && pressReactObj == null)
		{
			pressReactObj = Instantiate(pressReactPrefab) as GameObject;
			
			if(pressReactObj)
			{
	            pressReactObj.transform.parent = transform;
	            pressReactObj.transform.position = Vector3.zero;
                pressReactObj.transform.localPosition = Vector3.zero;
                
                pressReactObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				pressReactTimeline = pressReactObj.GetComponent<ZALVATIA.TimelineController>();								
				ActivateRange(buttonOffRange, buttonOffRange, true, "InitPressReactObject");
			}
		}
		else if(pressReactTimeline == null)
		{
			// Without a prefab an already assigned timeline is kept; otherwise the first
			// TimelineController on this object or its children is used.
			pressReactTimeline = gameObject.GetComponentInChildren<ZALVATIA.TimelineController>();
		}
	}
	
	public void SetSelectableMaterialState(bool isSelectable)
	{
		// Needs at least two materials: index 1 marks the selectable state and index 0 the plain
		// one.
		if((activeStateObject != null) && (activeStateMaterials.Count > 1))
		{			
			int materialToSet = isSelectable ? 1 : 0;
			activeStateObject.GetComponent<Renderer>().material = activeStateMaterials[materialToSet];
		}
	}
	
	private void OnDisable() 
	{
		UpdateOverList(false);
	}
		
	private void Update() 
	{
		// While paused, no hover or press state changes, and the shared mouse-over list is left as
		// it was.
		if(isPaused)
		{
			return;
		}

		
		Vector3 mousePos = Input.mousePosition;
		// Input reports y from the bottom edge, so it is flipped to match pressRect; with
		// Screen.height 1080, a mouse y of 1000 becomes 80.
		mousePos.y = Screen.height - mousePos.y;
		
		// The camera is looked up by name every frame until one is found.
		if(!HUDCamera)
		{
			if(GameObject.Find("3DHUDCamera")!=null)
			{
				HUDCamera = GameObject.Find("3DHUDCamera").GetComponent<Camera>();
			}
		}		
		
		UpdateScreenBounds();		
		
		mouseInPressRect = (pressRect.Contains(mousePos));		//if the mouse pos is in the screen bounds rectangle
		
		// Only enter and leave edges touch the shared list, so steady hovering does no list work.
		if(mouseInPressRect != previousFramemouseInPressRect)
		{
	        UpdateOverList(mouseInPressRect);
		}
		
		if ( Input.GetMouseButtonDown(0) )
		{
			if(mouseInPressRect)
			{
				buttonPressedOnTarget = true;
				
				OnPress();		//button down
			}
			else
			{
				buttonPressedOnTarget = false;
			}
		}
		else if(Input.GetMouseButton(0))	//button remains down
		{
			if(buttonPressedOnTarget)
			{
				//check if you moved out of the button
				if(Input.GetMouseButton(0) && buttonPressedOnTarget && (!mouseInPressRect) && previousFramemouseInPressRect)
				{
					// The held press has just left the rectangle (outside this frame, inside last
					// frame), so it releases now, and clearing the flag keeps the later mouse-up
					// from releasing a second time.
					OnRelease();
					buttonPressedOnTarget = false;
				}
			}
		}
		else //button is up
		{
			// Mouse-up after a press that began inside and was not already released by dragging
			// out.
			if ( buttonPressedOnTarget ) 
			{
				//do a button HUD button thing when you release.
				OnRelease();
				buttonPressedOnTarget = false;
			}
		}
		// Stored last so the next frame can detect enter and leave edges.
		previousFramemouseInPressRect = mouseInPressRect;
	}
	
	/// <summary>
	/// Plays range when a timeline exists and range is non-empty; with allowRetrigger false it
	/// skips a range that is already active. Otherwise it retries once with fallbackRange and an
	/// empty fallback, which ends the recursion, so nothing plays when there is no timeline.
	/// Example: an empty range with fallback ButtonOff plays ButtonOff.
	/// </summary>
	private void ActivateRange(string range, string fallbackRange, bool allowRetrigger = true, string sourceID = "")
	{
		if ((pressReactTimeline != null) && (range!=String.Empty))
		{
			if( allowRetrigger || (pressReactTimeline.ActiveRange.identifier != range))
			{
				pressReactTimeline.PlayRange(range, false);
			}
		}
		else if(fallbackRange != String.Empty)
		{
			ActivateRange(fallbackRange, string.Empty, allowRetrigger, sourceID + "FallBack");
		}
	}
	
	public void ForceDeactivate()
	{
		ActivateRange(buttonOffRange, buttonOffRange, true, "ForceDeactivate");
	}
	
	/// <summary>
	/// Apart from resetting the reaction object's scale, nothing happens unless onPressEvent has
	/// subscribers. Subscribers run before the toggle or press range, so they still see the old
	/// toggleDown. With sendPressEvent false, the event and the press range are skipped but a
	/// toggle still flips.
	/// </summary>
	private void OnPress(bool sendPressEvent = true)
	{
		if (onPressEvent != null)
		{
			if(sendPressEvent)
			{
				onPressEvent(this);
			}

			if (isToggleType)
			{
				PressToggleButton() ;
			}
			else if (sendPressEvent)
			{
				ActivateRange(buttonPressRange, string.Empty, true, "OnPress");
			}
		}

		if (pressReactObj != null)
		{
			pressReactObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}

	private void PressToggleButton()
    {

        // Going down plays the toggle-down range and switches off the group; going up plays the
        // off range. toggleDown flips only after either branch.
        if ( !toggleDown )
        {
			ActivateRange(buttonToggleDownRange, string.Empty, true, "PressToggleButton to Down");
			
            foreach ( HUD_PressHandlingSimple objectInGroup in toggleGroup)
            {
                if (objectInGroup.isToggleType)
                {
                    objectInGroup.ToggleButtonOff(false) ;
                }
            }
         }
         else
         {
			ActivateRange(buttonOffRange, string.Empty, true, "PressToggleButton to Up");
         }
        toggleDown = !toggleDown;
    }

	public void ToggleButtonOff(bool bForceOff = false)
	{
		// bForceOff plays the off range even when the button is already up. A timeline sitting on
		// the Disabled range is left untouched so that look is kept, although toggleDown is still
		// cleared.
		if( toggleDown || bForceOff)
		{
			toggleDown = false;
			if(pressReactTimeline != null && pressReactTimeline.ActiveRange != null)
			{
				if(pressReactTimeline.ActiveRange.identifier == "Disabled")
				{
					return;
				}
			}
			ActivateRange(buttonOffRange, buttonOffRange, true, "ToggleButtonOff");
		}
	}

	
	/// <summary>
	/// Plays the release range before notifying onReleaseEvent subscribers, for toggle and plain
	/// buttons alike.
	/// </summary>
	private void OnRelease()
	{
		// on releasing the mouse there is no way to know when this is a toggle or not.
		ActivateRange(buttonReleaseRange, string.Empty, true, "OnRelease(No Toggle)");
		
		
		if (onReleaseEvent != null)
		{
			onReleaseEvent(this);
		}
	}
	
	private void UpdateScreenBounds()
	{
		if (pressExtentsObject && HUDCamera)
		{

			Renderer r = pressExtentsObject.GetComponent<Renderer>();
			
			Vector3 min = new Vector3(r.bounds.min.x, r.bounds.min.y, r.bounds.min.z);
			Vector3 max = new Vector3(r.bounds.max.x, r.bounds.max.y, r.bounds.max.z);
	
			// The bounds corners become screen points, then their y values are swapped and flipped
			// so the rectangle starts at its top edge. Example: Screen.height 1000 with projected
			// y 200 (min) and 400 (max) gives rect y 600 and height 200.
			Vector3 oItemScreenLeft = HUDCamera.WorldToScreenPoint(min);
			Vector3 oItemScreenRight = HUDCamera.WorldToScreenPoint(max);
			
			//flip screen.y bounds
			float tempy = Screen.height - oItemScreenLeft.y;
			oItemScreenLeft.y = Screen.height - oItemScreenRight.y;
			oItemScreenRight.y = tempy;
			
			pressRect.Set(oItemScreenLeft.x, oItemScreenLeft.y, oItemScreenRight.x - oItemScreenLeft.x, oItemScreenRight.y - oItemScreenLeft.y);
		
		}
	}

}
