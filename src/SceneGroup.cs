using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of scenes loaded and unloaded together; it keeps the root objects of its scenes.
/// </summary>
public class SceneGroup : MonoBehaviour
{
	public string groupID;
	public List<string> sceneList = new List<string>();

	public bool Loaded { get; private set; }

	public void CreateSceneList(string[] sceneNames)
	{
		sceneList = new List<string>(sceneNames);
	}

	// The root object of each of the group's scenes, by scene name (a scene's root carries its name).
	private Dictionary<string, GameObject> rootObjects = new Dictionary<string, GameObject>();
	private bool loading;

	/// <summary>
	/// Starts loading the group's scenes; Loaded turns true when they are in. Roots that an
	/// Unload(false) kept are activated again instead of loaded anew. False when already loaded
	/// or loading.
	/// </summary>
	public bool LoadAsync()
	{
		if (Loaded || loading)
		{
			return false;
		}
		loading = true;
		MonoSingletonAuto<SceneManager>.Instance.StartCoroutine(LoadScenes());
		return true;
	}

	private IEnumerator LoadScenes()
	{
		foreach (string scene in sceneList)
		{
			GameObject kept;
			if (rootObjects.TryGetValue(scene, out kept) && kept != null)
			{
				kept.SetActive(kept.GetComponent<ZALVATIA.DisabledOnLoad>() == null);
			}
			else if (FindRootObject(scene) == null)
			{
				yield return Application.LoadLevelAdditiveAsync(scene);
			}
		}

		rootObjects.Clear();
		foreach (string scene in sceneList)
		{
			GameObject root = FindRootObject(scene);
			if (root != null)
			{
				rootObjects[scene] = root;
			}
		}
		loading = false;
		Loaded = true;
	}

	// Inactive roots count too, so the search goes over every live object.
	private GameObject FindRootObject(string scene)
	{
		foreach (GameObject obj in Resources.FindObjectsOfTypeAll<GameObject>())
		{
			if (obj.name == scene && IsValidRootObject(obj))
			{
				return obj;
			}
		}
		return null;
	}

	/// <summary>
	/// Destroys the group's root objects, or with destroy false only deactivates them, keeping them
	/// for the next load.
	/// </summary>
	public void Unload(bool destroy)
	{
		foreach (GameObject root in rootObjects.Values)
		{
			if (root == null)
			{
				continue;
			}
			if (destroy)
			{
				Destroy(root);
			}
			else
			{
				root.SetActive(false);
			}
		}
		if (destroy)
		{
			rootObjects.Clear();
		}
		Loaded = false;
	}

	protected void UnloadImmediate()
	{
		foreach (GameObject root in rootObjects.Values)
		{
			if (root != null)
			{
				DestroyImmediate(root);
			}
		}
		rootObjects.Clear();
		Loaded = false;
	}

	/// <summary>
	/// Activates the group's root objects; the objects under them keep the active state that the
	/// game gave them and follow their root in the hierarchy, recursive or not.
	/// </summary>
	public void ActivateRootNodes(bool activate, bool recursive)
	{
		foreach (GameObject root in rootObjects.Values)
		{
			root.SetActive(activate);
		}
	}

	/// <summary>
	/// A copy of the scene-name to root-object map of the loaded scenes (empty while unloaded).
	/// </summary>
	public Dictionary<string, GameObject> CloneRootObjectMap()
	{
		return Loaded ? new Dictionary<string, GameObject>(rootObjects) : new Dictionary<string, GameObject>();
	}

	protected virtual bool IsValidRootObject(GameObject obj)
	{
		return obj.transform.parent == null;
	}
}
