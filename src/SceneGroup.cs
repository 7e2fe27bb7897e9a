using System;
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

	/// <summary>
	/// Starts loading the group's scenes; Loaded turns true when they are in.
	/// </summary>
	public bool LoadAsync()
	{
		throw new NotImplementedException();
	}

	public void Unload(bool destroy)
	{
		throw new NotImplementedException();
	}

	protected void UnloadImmediate()
	{
		throw new NotImplementedException();
	}

	public void ActivateRootNodes(bool activate, bool recursive)
	{
		throw new NotImplementedException();
	}

	public Dictionary<string, GameObject> CloneRootObjectMap()
	{
		throw new NotImplementedException();
	}

	protected virtual bool IsValidRootObject(GameObject obj)
	{
		throw new NotImplementedException();
	}
}
