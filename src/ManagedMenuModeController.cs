using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//APP-20359 - update this when adding Modes
public class ManagedMenuModeController : LogicControllerBase
{
	private Dictionary<MenuController.MenuModes, ManagedMenuMode> managedMenuModes = 
		new Dictionary<MenuController.MenuModes, ManagedMenuMode>(Enum.GetNames(typeof(MenuController.MenuModes)).Length);
	
	private Dictionary<string, List<string>> modeGroupCompatibilityMap = new Dictionary<string, List<string>>();
	private Dictionary<MenuController.MenuModes, string[] > modeToSceneRootMap = new Dictionary<MenuController.MenuModes, string[]>();
	
	public void AddManagedMode<T>(MenuController.MenuModes modeID) where T : MenuMode
	{
		var ret = new ManagedMenuMode<T>(modeID);
		this.managedMenuModes.Add(modeID, ret);
		modeToSceneRootMap.Add(modeID, ret.EnumerateScenes());
	}

	public void RegisterModeWithController(MenuController.MenuModes mode)
	{
		managedMenuModes[mode].RegisterMode(this);
	}
	
	public void SetModeGroupCompatibility(string groupID, List<string> compatibleGroups)
	{
		modeGroupCompatibilityMap[groupID] = compatibleGroups;
	}

	List<string> IncompatibleGroups(List<string> groupIDs)
	{
		if (groupIDs.Count == 0)
		{
			return new List<string>();
		}

		var incompatible = new List<string>(modeGroupCompatibilityMap.Keys);

		foreach (var kvp in modeGroupCompatibilityMap)
		{
			if (groupIDs.Contains(kvp.Key))
			{
				foreach (var incompatibleGroup in kvp.Value)
				{
					incompatible.Remove(incompatibleGroup);
				}
			}
		}

		return incompatible;
	}

	public void TryAwakeMode(MenuController.MenuModes mode)
	{
		var managedMode= managedMenuModes[mode];
		
		var modeToAwake = managedMode.RegisteredMode();

		if(modeToAwake == null) return;
		
		if(modeToAwake.ModeAwake) return;
		
		if(! MonoSingleton<MenuControllerScenes>.Instance.ScenesLoaded(modeToAwake.EnumerateScenes())) return;
		
		modeToAwake.Awake(MonoSingleton<MenuController>.Instance);
	}
	
	public void Release()
	{
		managedMenuModes.Clear();
		modeGroupCompatibilityMap.Clear();
		modeToSceneRootMap.Clear();
	}
	
	private string[] EnumerateModeScenes(MenuController.MenuModes mode)
	{
		if (!managedMenuModes.ContainsKey(mode))
			return new string[]{string.Empty};
		return managedMenuModes[mode].EnumerateScenes();
	}

	public string[] ScenesFromMode( MenuController.MenuModes mode)
	{
		return modeToSceneRootMap[mode];
	}

	public string PrimarySceneFromMode(MenuController.MenuModes mode)
	{
		if(ScenesFromMode(mode).Length > 0) {
			return ScenesFromMode(mode)[0];
		}
		return string.Empty;
	}
	
	public List<MenuController.MenuModes> ModesFromScenes(IList<string> scenes)
	{
		var activeMenuModes = new List<MenuController.MenuModes>(scenes.Count);

		foreach (var kvp in managedMenuModes)
		{
			string[] sceneList = kvp.Value.EnumerateScenes();

			foreach (var scene in scenes)
			{
				if (sceneList.Contains(scene))
				{
					activeMenuModes.AddUnique(kvp.Key);
				}
			}
		}

		return activeMenuModes;
	}

	public IEnumerator LoadScenesAndChangeMode(MenuController.MenuModes thisMode, MenuController.MenuModes nextMode)
	{
		bool processControlEvents = UIManager.ProcessControlEvents;
		
		UIManager.ProcessControlEvents = false;
		
		var managedModeThis = managedMenuModes[thisMode];
		var managedModeNext = managedMenuModes[nextMode];

		var scenesNext = managedModeNext.EnumerateScenes();
		var scenesThis = managedModeThis.EnumerateScenes();

		var groupIDsNext = MonoSingleton<MenuControllerScenes>.Instance.GroupIDsForScenes(scenesNext);
		var groupIDsThis = MonoSingleton<MenuControllerScenes>.Instance.GroupIDsForScenes(scenesThis);

		var removeGroups = IncompatibleGroups(groupIDsNext).Except(MonoSingleton<MenuControllerScenes>.Instance.UnloadedGroups()).ToList();

		int loaded = 0;

		foreach (var id in groupIDsNext)
		{
			if (MonoSingleton<MenuControllerScenes>.Instance.AttachedSceneGroup(id).Loaded)
			{
				loaded++;
			}
		}

		if (loaded != groupIDsNext.Count)
		{
			UIHelper.ShowServerWaitDialog(0f);

			yield return Core.WaitForEndOfFrame;
			
			yield return MonoSingleton<MenuController>.Instance.StartCoroutine(LoadScenesAndModes(groupIDsNext));
		}
		
		int currentMode = CurrentMode;

		ForceLogicMode((int)MenuController.MenuModes.LOADING);

		if (removeGroups != null)
		{
			UnloadScenesAndModes(removeGroups.ToArray());
		}

		yield return Core.WaitForEndOfFrame;
		yield return Core.WaitForEndOfFrame;
		yield return Core.WaitForEndOfFrame;
		yield return Core.WaitForEndOfFrame;

		UIHelper.DismissServerWaitDialog();
		
		UIManager.ProcessControlEvents = processControlEvents;

		ForceLogicMode_Alias((int)nextMode, currentMode);

		MonoSingletonAuto<AnalyticsDataManager>.Instance.SetUIGamePoint(nextMode);
	}


	void UnloadScenesAndModes(string[] groupIDs)
	{
		var sceneList = new List<string>();

		foreach (var id in groupIDs)
		{
			var group = MonoSingleton<MenuControllerScenes>.Instance.AttachedSceneGroup(id);

			foreach (var scene in group.sceneList)
			{
				sceneList.AddUnique(scene);
			}
		}

		var active = ModesFromScenes(sceneList);

		foreach (var id in active)
		{
			managedMenuModes[id].DeRegisterMode(this);
		}

		foreach (var id in groupIDs)
		{
			UIManager.unload_scene_groups = groupIDs;

			MonoSingleton<MenuControllerScenes>.Instance.Unload(id, false);
		}
	}

	public IEnumerator LoadScenesAndModes(string groupID)
	{
		yield return MonoSingleton<MenuController>.Instance.StartCoroutine(LoadScenesAndModes(new List<string>{ groupID }));
	}

	IEnumerator LoadScenesAndModes(IList<string> groupIDs)
	{
		UIManager.load_scene_groups = groupIDs;
		
		foreach (var id in MonoSingleton<MenuControllerScenes>.Instance.EnumerateUnloadedScenes(groupIDs))
		{
			if (id == "Common")
			{
				var sceneGroup = MonoSingleton<MenuControllerScenes>.Instance.AttachedSceneGroup("Common");

				yield return MonoSingleton<MenuController>.Instance.StartCoroutine(MonoSingleton<MenuControllerScenes>.Instance.Load(id));

				#if FORCE_COMMON_RESOURCES
				continue;
				#endif
			}

			foreach (var kvp in managedMenuModes)
			{
				if (kvp.Value.SceneListContainsScene(id))
				{
					yield return MonoSingleton<MenuController>.Instance.StartCoroutine(MonoSingleton<MenuControllerScenes>.Instance.LoadMenuModeDataSceneAsync(id));

					break;
				}
			}
			
			if (id == "Projectiles")
			{
				yield return MonoSingleton<MenuController>.Instance.StartCoroutine(MonoSingleton<MenuControllerScenes>.Instance.LoadProjectileGroup());
			}

			if (! SceneHelper.SceneLoaded(id))
			{
			   yield return MonoSingleton<MenuController>.Instance.StartCoroutine(MonoSingleton<MenuControllerScenes>.Instance.LoadSceneAsync(id));
			}
		}
		
		MonoSingleton<NGUIInputManager>.Instance.ResetCompatibleRaycast();

		foreach (var decorator in MonoSingletonAuto<NGUI_DecorationMaster>.Instance.decorationControllers)
		{
			decorator.RefreshDecorators();
		}
		
		yield return Core.WaitForEndOfFrame;
		yield return Core.WaitForEndOfFrame;

		yield return MonoSingleton<MenuController>.Instance.StartCoroutine(NGUIView.InstantiateViews());
		
		var newModes = ModesFromScenes(MonoSingleton<MenuControllerScenes>.Instance.SceneHierarchyFromGroupIDs(groupIDs));
		
		yield return MonoSingleton<MenuController>.Instance.StartCoroutine(MonoSingleton<MenuControllerScenes>.Instance.LoadSceneHierarchyAsync(groupIDs));
		
		for (int v = 0; v < 3; v++)
		{
			yield return Core.WaitForEndOfFrame;
		}
		
		foreach (var id in newModes)
		{
			managedMenuModes[id].RegisterMode(this);
			TryAwakeMode(id);
			
			foreach (var groupID in groupIDs)
			{
				if (groupID == managedMenuModes[id].RegisteredMode().groupOwnership)
				{
					managedMenuModes[id].RegisteredMode().primaryScene = groupID;
					
					break;
				}
			}
		}
		
		NGUIView.AttachParentViews();

		NGUITouchHandler.preventInput = false;
	}
}
