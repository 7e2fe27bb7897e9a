/*
 * Base class for menu logic modes. The sealed LogicMode overrides forward to overloads that take
 * the MenuController singleton. Awake gathers TimelineControllers from the mode's scene roots,
 * from the subclass and from the shared generic transition, and binds one callback to them. Begin
 * plays the transition in; Change returns false and plays the transition out. Timeline events
 * named "OnTransitionInEnd" and "OnTransitionOutEnd" finish the transitions, and the out path asks
 * MenuController to switch modes. Control events stay off while a transition runs, and Begin also
 * switches the mission briefing music.
 */
using UnityEngine;
using System.Collections;
using ZALVATIA;
using System.Collections.Generic;
using System.Linq;
using System;

public abstract class MenuMode : LogicMode
{
	private bool modeAwake = false;
	private string[] modeScenes = null;
	/// <summary>
	/// Starts empty, so ProcessTransitions stays false until DoInitTransitions finds at least one
	/// controller; Shutdown sets it to null.
	/// </summary>
	private TimelineController[] transitionControllers = new TimelineController[0];
	/// <summary>
	/// These flags make each end handler run once per transition, even when several controllers
	/// fire the end event.
	/// </summary>
	private bool transitionInActive = false;
	private bool transitionOutActive = false;
	/// <summary>
	/// Frames AsyncTransitionIn waits before polling CanBeginTransitionIn; nothing here changes it
	/// from 0.
	/// </summary>
	private int transitionStartDelay = 0;


	/// <summary>
	/// Static, so all modes share it: it marks that briefing music was told to stop, letting the
	/// next briefing mode post it again while the event may still report active.
	/// </summary>
	private static bool musicMissionBriefingInFadeOut = false;

	// The group that owns this mode; ManagedMenuModeController sets primaryScene to it when that
	// group's scenes load.
	public string groupOwnership;
	public string primaryScene;
	
	public sealed override void Begin (int prevMode) 
	{
		Begin (MonoSingleton<MenuController>.Instance, prevMode);
	}
	
	public sealed override void Update () 
	{ 
		Update (MonoSingleton<MenuController>.Instance);
	}
	
	public sealed override void LateUpdate () 
	{ 
		LateUpdate (MonoSingleton<MenuController>.Instance);
	}
	
	public sealed override void End (int nextMode) 
	{ 
		End (MonoSingleton<MenuController>.Instance, nextMode);
	}
	
	public sealed override bool Change (int nextMode) 
	{ 
		return Change (MonoSingleton<MenuController>.Instance, nextMode);
	}
	
	/// <summary>
	/// Callbacks are unbound before the subclass Shutdown runs.
	/// </summary>
	public sealed override void Shutdown () 
	{ 
		DoReleaseTransitions ();
		Shutdown (MonoSingleton<MenuController>.Instance);
	}
	
	/// <summary>
	/// Without Awake the controller list stays empty, and Begin and Change skip transitions
	/// entirely.
	/// </summary>
	public virtual void Awake (MenuController menuController)
	{
		DoInitTransitions ();
		this.modeAwake = true;
	}
	
	public virtual void Begin (MenuController menuController, int prevMode)
	{
		UITutorialArrow.Remove ();

		// Enabled here, but DoTransitionIn turns control events off again until the transition in
		// ends.
		UIManager.ProcessControlEvents = true;
		
		if(ProcessTransitions())
			DoTransitionIn ();
		
		// Reads the mode now current in MenuController, not prevMode.
		var nextMode = MenuController.GetMode ();
		if ( nextMode != MenuController.MenuModes.intro && 
			 nextMode != MenuController.MenuModes.exit && 
			 nextMode != MenuController.MenuModes.noMode)
		{
		 	var evm = Fabric.EventManager.Instance;
			bool musicMenusIsPlaying =  
		 		evm.IsEventActive ("Music/Menu") ||
		 		evm.IsEventActive ("Music/Menu_FadeIn") ||
		 		evm.IsEventActive ("Music/Mission_Fail") ||
		 		evm.IsEventActive ("Music/Mission_Complete");
		 		
			bool musicMissionBriefingIsPlaying = 
				evm.IsEventActive ("Music/MissionBriefing");
				
			// Music changes only while a menu music event is active. For example, entering jobs
			// with "Music/Menu" active and briefing silent posts the briefing event. Entering any
			// other mode while briefing plays stops it and sets the fade flag.
			if(musicMenusIsPlaying)
			{	
				bool isMissionBriefing = 
					(nextMode == MenuController.MenuModes.jobListV2 ||
					nextMode == MenuController.MenuModes.jobs ||
					nextMode == MenuController.MenuModes.jobCards);

				if(isMissionBriefing)
				{
					if(!musicMissionBriefingIsPlaying || musicMissionBriefingInFadeOut)
					{
						Fabric.EventManager.Instance.PostEvent ("Music/MissionBriefing");
						musicMissionBriefingInFadeOut = false;
					}
				}
				else
				{
					if(musicMissionBriefingIsPlaying)
					{
						Fabric.EventManager.Instance.PostEvent ("Music/MissionBriefing", Fabric.EventAction.StopSound);
						musicMissionBriefingInFadeOut = true;	
					}
				}
			}

		}
	}
	
	public virtual void Update (MenuController menuController)
	{
	}
	
	public virtual void LateUpdate (MenuController menuController)
	{
	}
	
	public virtual void End (MenuController menuController, int nextMode)
	{
		UITutorialArrow.Remove ();
	}
	
	public virtual void Shutdown (MenuController menuController)
	{
	}
	
	/// <summary>
	/// Returning true lets the change happen now, with no transitions or when heading to exit.
	/// Returning false defers it until DoEndTransitionOut calls ForceSetMode.
	/// </summary>
	public virtual bool Change (MenuController menuController, int nextMode)
	{
		if (ProcessTransitions () == false)
			return true;
		
		if (nextMode == (int)MenuController.MenuModes.exit)
			return true;
		
		// Process transition order is important.
		// Disable control events BEFORE DoTransitionOut (OnEndTransitionOut could change the mode.)
		UIManager.ProcessControlEvents = false;
		DoTransitionOut ();
		
		return false;
		
		// Transition end will call actual change.
	}
	
	public bool ModeAwake {
		get { return modeAwake; }
	}
	
	/// <summary>
	/// These names come from the MenuModes enum and build the timeline range keys used by the
	/// transitions.
	/// </summary>
	public string ModeName {
		get { return ((MenuController.MenuModes)ModeID).ToString(); }
	}

	public string ModeFromName {
		get { return ((MenuController.MenuModes)PreviousModeID).ToString(); }
	}

	public string ModeToName {
		get { return ((MenuController.MenuModes)NextModeID).ToString(); }
	}
	
	// Camera shake support is left to subclasses.
	public virtual void CameraShakeTransforms(List<Transform> shakeTransforms,List<Vector3> shakeScales) {}

	// Enumerate scenes is final where possible.
	// This will cache the result for performance and repeate callers can avoid multiple allocations / process.
	public string[] EnumerateScenes()
	{
		if(modeScenes == null)
			modeScenes = DoEnumerateScenes();
			
		return modeScenes;
	}

	// Subclass anernate scene enumeration.
	protected virtual string[] DoEnumerateScenes()
	{
		return new string[]{};
	}
	
	/// <summary>
	/// False after DoReleaseTransitions nulls the list, or when no controllers were found.
	/// </summary>
	public bool ProcessTransitions()
	{
		if(transitionControllers == null)
			return false;
			
		return transitionControllers.Length > 0;
	}

	public virtual TimelineController[] EnumerateTransitions()
	{
		return new TimelineController[]{};
	}

	private void DoInitTransitions()
	{
		List<TimelineController> transitions = new List<TimelineController>();
		
		// Add scene transitions
		string[] names = EnumerateScenes();
		foreach(string name in names)
		{
			// Empty names and scenes without a root node add nothing.
			if(string.IsNullOrEmpty(name))
				continue;

			var sceneRoot = MenuController.GetSceneRootNode(name);
			if(sceneRoot == null)
				continue;
				
			transitions.AddRange(Helper.FindAllInChildren<TimelineController>(sceneRoot, "TransitionController"));
		}
		
		// Add subclassed transitions
		transitions.AddRange(EnumerateTransitions()); 
		
		// Add the default screen if it's needed
		var modeSceneRoot = MenuController.LogicModeMenuSceneRoot ((MenuController.MenuModes)ModeID);
		if (modeSceneRoot != null && modeSceneRoot.processDefaultTransition) 
		{		
			var genericTransTC = MonoSingleton<MenuController>.Instance.GetGenericTransitionTimeline();
			if (genericTransTC != null)
				transitions.Add(genericTransTC);
		}

		// Bind the event callback.
		TimelineController[] controllers = transitions.Distinct().ToArray();
		if(controllers != null && controllers.Length > 0)
		{
			foreach(TimelineController tc in controllers)
				tc.EventCallback = EventCallback_Transition;
	
			transitionControllers = controllers.ToArray();
		}
	}
	
	private void DoReleaseTransitions()
	{
		foreach(TimelineController tc in transitionControllers)
			tc.EventCallback = null;
		
		transitionControllers = null;
	}

	private void DoTransitionIn()
	{
		UIManager.ProcessControlEvents = false;
		transitionInActive = true;
		
		TimelineController genericTransTC = MonoSingleton<MenuController>.Instance.GetGenericTransitionTimeline();
		var currentModeSceneRoot = MenuController.LogicModeMenuSceneRoot((MenuController.MenuModes)ModeID);
		
		// Every controller is rewound. The generic one is parked in its "Pause" range, and the
		// others are disabled until BeginTransitionIn re-enables them.
		foreach (TimelineController tc in transitionControllers)
		{
			tc.Time = 0.0f;

			if(tc == genericTransTC)
			{
				// The generic timeline only joins the list when this mode's scene root existed at
				// init, so the root is expected here.
				if (currentModeSceneRoot.processDefaultTransition)
				{
					bool currentUsesBottomStrip 	 = MonoSingleton<MenuController>.Instance.GetUsesBottomStrip((MenuController.MenuModes)ModeID);
					bool previousModeUsesBottomStrip = MonoSingleton<MenuController>.Instance.GetUsesBottomStrip((MenuController.MenuModes)PreviousModeID);
					// The top strip is hidden only when both modes use the bottom strip: true and
					// true gives false, true and false gives true.
					bool showTopStrip = !(currentUsesBottomStrip && previousModeUsesBottomStrip);

					MonoSingleton<MenuController>.Instance.EnableGenericTransition(currentModeSceneRoot.defaultTransitionFadeTopStrip, showTopStrip, currentModeSceneRoot.defaultTransitionZIndex);
				}
				else
				{
					MonoSingleton<MenuController>.Instance.DisableGenericTransition();
				}
				tc.PlayRange ("Pause", false);
			}
			else
			{
				tc.enabled = false;
			}
		}

		// Ensure scenes are enabled for transition
		string[] names = EnumerateScenes ();
		foreach (string name in names)
		{
			// Scene UI roots are turned on before the start delay, so they are visible when the
			// timelines play.
			MenuController.EnableSceneUIRoot (name, true);
		}
		
		// Start coroutine to play transition.
		MonoSingleton<MenuController>.Instance.StartCoroutine(AsyncTransitionIn(transitionStartDelay));
	}

	private void DoTransitionOut()
	{
		UIManager.ProcessControlEvents = false;
		transitionOutActive = true;

		BeginTransitionOut ();
	}

	private IEnumerator AsyncTransitionIn(int delay)
	{
		int count = 0;
		while(count < delay)
		{
			yield return Core.WaitForEndOfFrame;
			count++;
		}
		
		while(CanBeginTransitionIn() == false)
			yield return Core.WaitForEndOfFrame;

		BeginTransitionIn();
	}
	
	private void BeginTransitionIn()
	{
		MenuSceneRoot menuSceneRoot = MenuController.LogicModeMenuSceneRoot ((MenuController.MenuModes)ModeID);
		// Without a root or with transitions off, both hooks run at once, so control events come
		// back without any timeline.
		if (menuSceneRoot == null || menuSceneRoot.processTransitions == false) 
		{
			MonoSingleton<MenuController>.Instance.DisableGenericTransition();
			OnBeginTransitionIn();
			DoEndTransitionIn();
			return;
		}
					
		if (menuSceneRoot.processDefaultTransition == false)
			MonoSingleton<MenuController>.Instance.DisableGenericTransition();

		OnBeginTransitionIn();

		// Lookup order for ranges: mode pair, then this mode alone, then plain "TransitionIn". For
		// example, from jobs to jobCards it tries "TransitionIn_jobs_jobCards" first, then
		// "TransitionIn_jobCards".
		string modeKey1 = "TransitionIn_" + ModeFromName + "_" + ModeName;
		string modeKey2 = "TransitionIn_" + ModeName;
		foreach (TimelineController tc in transitionControllers)
		{
			tc.enabled = true;
			// The generic timeline is shared, and each mode binds it during init with the last
			// binding winning, so rebinding here makes this mode receive the end event.
			tc.EventCallback = EventCallback_Transition;
			
			// Reactivates an inactive GameObject so its timeline can play.
			if(tc.gameObject.activeInHierarchy == false)
				tc.gameObject.SetActive(true);

			if (tc.PlayRange (modeKey1, false) == false)
			{
				if (tc.PlayRange (modeKey2, false) == false)
				{
					tc.PlayRange ("TransitionIn", false);	// Default
				}
			}
		}
	}
	
	private void BeginTransitionOut()
	{
		MenuSceneRoot menuSceneRoot = MenuController.LogicModeMenuSceneRoot ((MenuController.MenuModes)ModeID);
		if (menuSceneRoot == null || menuSceneRoot.processTransitions == false) 
		{
			MonoSingleton<MenuController>.Instance.DisableGenericTransition();
			OnBeginTransitionOut();
			DoEndTransitionOut();
			return;
		}
					
		OnBeginTransitionOut ();

		if (menuSceneRoot.processDefaultTransition)
		{
			bool currentUsesBottomStrip 	 = MonoSingleton<MenuController>.Instance.GetUsesBottomStrip((MenuController.MenuModes)ModeID);
			bool nextModeUsesBottomStrip = MonoSingleton<MenuController>.Instance.GetUsesBottomStrip((MenuController.MenuModes)NextModeID);
			bool showTopStrip = !(currentUsesBottomStrip && nextModeUsesBottomStrip);

			MonoSingleton<MenuController>.Instance.EnableGenericTransition(menuSceneRoot.defaultTransitionFadeTopStrip, showTopStrip, menuSceneRoot.defaultTransitionZIndex);
		}
		else
		{
			MonoSingleton<MenuController>.Instance.DisableGenericTransition();
		}

		// The out keys name the current mode first and the next mode second.
		string modeKey1 = "TransitionOut_" + ModeName + "_" + ModeToName;
		string modeKey2 = "TransitionOut_" + ModeName;
		foreach (TimelineController tc in transitionControllers)
		{
			tc.enabled = true;
			tc.EventCallback = EventCallback_Transition;

			if (tc.PlayRange (modeKey1, false) == false)
			{
				if (tc.PlayRange (modeKey2, false) == false)
				{
					tc.PlayRange ("TransitionOut", false);	// Default
				}
			}
		}
	}

	private void DoEndTransitionIn()
	{
		if (transitionInActive == false)
			return;

		// transition in 
		string eventId = "OnTransitionInEnd_" + ((MenuController.MenuModes)ModeID).ToString();
		// Broadcast goes out before the flag clears and before OnEndTransitionIn runs.
		EventManager.BroadcastEvent (eventId, null, null);

		transitionInActive = false;
		
		MonoSingleton<MenuController>.Instance.DisableGenericTransition();

		OnEndTransitionIn ();

		UIManager.ProcessControlEvents = true;
	}
	
	private void DoEndTransitionOut()
	{
		if (transitionOutActive == false)
			return;

		transitionOutActive = false;

		string[] scenes = EnumerateScenes(); 
		foreach (string scene in scenes)
		{
			MenuController.EnableSceneUIRoot (scene, false);
		}

		TimelineController genericTC = MonoSingleton<MenuController>.Instance.GetGenericTransitionTimeline();
		foreach (TimelineController tc in transitionControllers)
		{
			// The shared generic timeline is left enabled; every other controller is disabled.
			if (tc == genericTC)
				continue;

			tc.enabled = false;
		}		

		// The mode changes here only if MenuController agrees and the subclass allows it.
		// Otherwise a subclass may call ChangeModeOnTransitionEnd later, and OnEndTransitionOut
		// runs after any ForceSetMode call made here.
		if (MonoSingleton<MenuController>.Instance.ProcessTransitionOut (ModeID, NextModeID))
		{
			if (CanChangeModeOnTransitionEnd ())
			{
				ChangeModeOnTransitionEnd ();
			}
		}

		// Actual mode change will be called on changing modes.
		OnEndTransitionOut ();
	}
	
	//---------------------------------------------------
	// Transitions
	//---------------------------------------------------
	public virtual void OnBeginTransitionIn(){}
	public virtual void OnEndTransitionIn(){}
	
	public virtual void OnBeginTransitionOut(){}
	public virtual void OnEndTransitionOut(){}

	public virtual bool CanBeginTransitionIn(){ return true; }
	public virtual bool CanChangeModeOnTransitionEnd(){ return true; }

	public void ChangeModeOnTransitionEnd(){ MenuController.ForceSetMode((MenuController.MenuModes)NextModeID); }

	private ZALVATIA.TimelineEventCallbackData.ReturnType EventCallback_Transition(ZALVATIA.TimelineEventCallbackData cbData)
	{
		// Events without TimelineEventData, or from controllers not in this mode's list, are
		// ignored; the timeline always continues.
		var eventData = cbData.TimelineEvent.GetComponent<TimelineEventData>();
		if(eventData != null)
		{
			if(transitionControllers.Contains(cbData.TimelineController))
			{
				// OnTransitionInEnd and OnTransitionOutEnd are event with a Timeline note.
				if(eventData.eventID == "OnTransitionInEnd")
					DoEndTransitionIn();
				else if(eventData.eventID == "OnTransitionOutEnd")
					DoEndTransitionOut();
			}
		}
		
		return ZALVATIA.TimelineEventCallbackData.ReturnType.Continue;
	}
}

/// <summary>
/// The no-mode state shows the top strip back button on Begin and hides it on End, each after the
/// base behavior.
/// </summary>
public sealed class MenuMode_NoMode : MenuMode
{
	public override void Begin (MenuController menuController, int prevMode) 
	{
		base.Begin (menuController, prevMode);
		ModalTopStripDialog.ShowBackButton(null, true); 
	}
	public override void End (MenuController menuController, int nextMode) 
	{ 
		base.End (menuController, nextMode);
		ModalTopStripDialog.HideBackButton();
	}
}
