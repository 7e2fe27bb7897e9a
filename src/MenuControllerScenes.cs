/*
 * Tracks the SceneGroup components found under this object, keyed by groupID. Groups are loaded
 * and unloaded through SceneGroup. After each load or unload, the root-node and UI-camera caches
 * are rebuilt from every group's root object map. ScenesLoaded and SceneRootNode read only those
 * caches, so they report nothing until a Load or Unload has refreshed them. Group loading runs as
 * coroutines started on this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuControllerScenes : MonoSingleton<MenuControllerScenes>
{
	private Dictionary<string,SceneGroup> sceneGroupMap = null;
	private Dictionary<string,Dictionary<string,GameObject>> sceneGroupToRootNodesMap = null;
	private Dictionary<string,GameObject> rootNodeMap = null;
	private Dictionary<string,Camera> rootCameraMap = null;
	
	/// <summary>
	/// Built once on first use, so SceneGroup children added afterwards are never seen.
	/// </summary>
	private Dictionary<string,SceneGroup> SceneGroupMap {
		get {
			if(sceneGroupMap == null)
				sceneGroupMap = EnumerateSceneGroups();
			return sceneGroupMap;
		}
	}
	
	public SceneGroup AttachedSceneGroup(string id) {
		if(!SceneGroupMap.ContainsKey(id))
			return null;
		return sceneGroupMap[id];
	}
	
	/// <summary>
	/// Each scene is checked against every group, so a scene shared by two groups yields both ids;
	/// ids pass through AddUnique.
	/// </summary>
	public List<string> GroupIDsForScenes(string[] scenes) {
		var list = new List<string>();
		foreach(var scene in scenes) {
			foreach(var kv in SceneGroupMap) {
				if(kv.Value.sceneList.Contains(scene))
					list.AddUnique(kv.Key);
			}
		}
		return list;
	}

	/// <summary>
	/// An unknown or already loaded group ends the coroutine at once, without refreshing the
	/// caches; otherwise it polls once per frame until the group reports Loaded.
	/// </summary>
	public IEnumerator Load(string id) {
		if(!SceneGroupMap.ContainsKey(id))
			yield break;
		
		var group = SceneGroupMap[id];
		if(group.Loaded)
			yield break;
			
		// Load
		group.LoadAsync();
		while(!group.Loaded)
			yield return null;
		RefreshRootNodeCache();
	}
	
	public void Unload(string id,bool destroy) {
		if(!SceneGroupMap.ContainsKey(id))
			return;
			
		SceneGroupMap[id].Unload(destroy);
		RefreshRootNodeCache();
	}
	
	/// <summary>
	/// Unloads every group first and rebuilds the caches only once at the end.
	/// </summary>
	public void Unload(bool destroy) {
		foreach(var kv in SceneGroupMap) {
			kv.Value.Unload(destroy);
		}
		RefreshRootNodeCache();
	}
	
	/// <summary>
	/// Names are root-node keys taken from the groups' root object maps; this returns false before
	/// any refresh and true for an empty array.
	/// </summary>
	public bool ScenesLoaded(string[] names) {
		foreach(var name in names) {
			if(rootNodeMap == null || !rootNodeMap.ContainsKey(name))
				return false;
		}
		return true;
	}
	
	public List<string> LoadedGroups() {
		var groups = new List<string>();
		foreach(var kv in SceneGroupMap) {
			if(kv.Value.Loaded)
				groups.Add(kv.Key);
		}
		return groups;
	}
	
	public List<string> UnloadedGroups() {
		var groups = new List<string>();
		foreach(var kv in SceneGroupMap) {
			if(!kv.Value.Loaded)
				groups.Add(kv.Key);
		}
		return groups;
	}
	
	private Dictionary<string,SceneGroup> EnumerateSceneGroups() {
		var groups = GetComponentsInChildren<SceneGroup>(true);
		var map = new Dictionary<string,SceneGroup>(groups.Length);
		// With a duplicate groupID, the later component replaces the earlier one.
		foreach(var group in groups)
			map[group.groupID] = group;
		return map;
	}
	
	public GameObject SceneRootNode(string name) {
		if(rootNodeMap == null || !rootNodeMap.ContainsKey(name))
			return null;
		return rootNodeMap[name];
	}
	
	public Dictionary<string,GameObject> RootNodeMap() {
		return rootNodeMap;
	}
	
	public Dictionary<string,Camera> RootCameraMap() {
		return rootCameraMap;
	}

	// Scene loading by group as ManagedMenuModeController.LoadScenesAndModes calls it.
	public IEnumerable<string> EnumerateUnloadedScenes(IList<string> groupIDs) {
		var scenes = new List<string>();
		// Keeps the order of SceneHierarchyFromGroupIDs and drops scenes that SceneHelper already
		// reports as loaded.
		foreach(var scene in SceneHierarchyFromGroupIDs(groupIDs)) {
			if(!SceneHelper.SceneLoaded(scene))
				scenes.Add(scene);
		}
		return scenes;
	}

	// The scene that holds a menu mode's data loads like any other scene of the menu.
	public IEnumerator LoadMenuModeDataSceneAsync(string scene) {
		yield return StartCoroutine(LoadSceneAsync(scene));
	}

	public IEnumerator LoadProjectileGroup() {
		yield return StartCoroutine(Load("Projectiles"));
	}

	public IEnumerator LoadSceneAsync(string scene) {
		yield return StartCoroutine(SceneHelper.LoadSceneAdditive(scene));
	}

	// Every scene of the given groups, each once, in group order.
	public IList<string> SceneHierarchyFromGroupIDs(IList<string> groupIDs) {
		var scenes = new List<string>();
		foreach(var id in groupIDs) {
			var group = AttachedSceneGroup(id);
			// Unknown group ids are skipped silently.
			if(group == null)
				continue;
			foreach(var scene in group.sceneList)
				scenes.AddUnique(scene);
		}
		return scenes;
	}

	/// <summary>
	/// Groups load one at a time, each fully waited on before the next starts.
	/// </summary>
	public IEnumerator LoadSceneHierarchyAsync(IList<string> groupIDs) {
		foreach(var id in groupIDs)
			yield return StartCoroutine(Load(id));
	}
	
	private void RefreshRootNodeCache() {
		// Must run first, because the root-node and camera maps below are both built from
		// sceneGroupToRootNodesMap.
		sceneGroupToRootNodesMap	= EnumerateGroupRoots();
		rootNodeMap 				= EnumerateRootNodes();
		rootCameraMap				= EnumerateRootCameras();
	}
	
	private Dictionary<string,GameObject> EnumerateRootNodes() {
		var map = new Dictionary<string,GameObject>(64);
		
		foreach(var nodeMap in sceneGroupToRootNodesMap.Values) {
			foreach(var kv in nodeMap) {
				// Dictionary.Add throws on a repeated key, so root names must be unique across all
				// groups.
				map.Add(kv.Key,kv.Value);
			}
		}
		
		return map;
	}
	
	private Dictionary<string,Camera> EnumerateRootCameras() {
		var map = new Dictionary<string,Camera>(64);
		
		foreach(var nodeMap in sceneGroupToRootNodesMap.Values) {
			foreach(var kv in nodeMap) {
				map.Add(kv.Key,Helper.FindInChildren<Camera>(kv.Value,"UI Camera"));
			}
		}
		
		return map;
	}

	private Dictionary<string,Dictionary<string,GameObject>> EnumerateGroupRoots() {
		var map = new Dictionary<string,Dictionary<string,GameObject>>();
		
		foreach(var kv in SceneGroupMap) {
			// Includes every group, loaded or not, rebuilt from a fresh clone of its root map.
			map[kv.Value.groupID] = kv.Value.CloneRootObjectMap();
		}
		
		return map;
	}
}
