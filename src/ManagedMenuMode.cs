/*
 * Wraps one MenuMode subclass so it can be registered with a logic controller under a MenuModes
 * id, shut down, and recreated later. The wrapper keeps the mode's scene list and the groups to
 * remove on entry, and both survive deregistration. The constructor builds the first instance, and
 * RegisterMode rebuilds it when DeRegisterMode has cleared it.
 */
using System;
using UnityEngine;

public abstract class ManagedMenuMode
{
	public virtual string[] EnumerateScenes() { return null; }
	
	public virtual void RegisterMode(LogicControllerBase ctrl) {}
	public virtual void DeRegisterMode(LogicControllerBase ctrl) {}
	public virtual void SetGroupsToRemoveOnEntry(string[] groupIDs) {}
	public virtual string[] GroupsToRemoveOnEntry() { return null; }
	
	public virtual MenuMode RegisteredMode() { return null; }

	public bool SceneListContainsScene(string scene)
	{
		string[] scenes = EnumerateScenes();
		// Returns false when no scene array exists; otherwise it is a plain equality search over
		// the cached names.
		return scenes != null && Array.IndexOf(scenes, scene) >= 0;
	}
}

public class ManagedMenuMode<T> : ManagedMenuMode where T : MenuMode
{
	MenuController.MenuModes modeID;
	T menuMode;
	
	string[] modeScenes;
	string[] groupsToRemoveOnEntry;

	public ManagedMenuMode(MenuController.MenuModes mode)
	{
		// The scene list is read once from this first instance and kept in modeScenes, so
		// EnumerateScenes and SceneListContainsScene still answer after DeRegisterMode nulls
		// menuMode.
		menuMode = (T)Activator.CreateInstance(typeof(T));
		modeScenes = menuMode.EnumerateScenes();
		modeID = mode;
	}
	
	public override string[] EnumerateScenes()
	{
		return modeScenes;
	}
	
	public override void RegisterMode(LogicControllerBase ctrl)
	{
		// DeRegisterMode leaves menuMode null, so re-registration builds a fresh instance here.
		if(menuMode == null)
			menuMode = (T)Activator.CreateInstance(typeof(T));
			
		ctrl.RegisterLogicMode((int)modeID,menuMode);
	}
	
	public override void DeRegisterMode(LogicControllerBase ctrl)
	{
		// Needs a live instance, so each DeRegisterMode must follow the constructor or a
		// RegisterMode call.
		menuMode.Shutdown(MonoSingleton<MenuController>.Instance);
		ctrl.DeRegisterLogicMode ((int)modeID);
		
		menuMode = null;
	}
	
	public override MenuMode RegisteredMode()
	{
		return menuMode;
	}
	
	public override void SetGroupsToRemoveOnEntry(string[] groupIDs)
	{
		groupsToRemoveOnEntry = groupIDs;
	}
	
	public override string[] GroupsToRemoveOnEntry() 
	{ 
		return groupsToRemoveOnEntry; 
	}
}
