/*
 * Loads a named scene additively only when no object with that name exists yet, and unloads a
 * scene by destroying the object with that name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class SceneHelper
{
	public static IEnumerator LoadSceneAdditive(string name)
	{
       GameObject sceneRoot = GameObject.Find(name);

		if(sceneRoot == null)
		{
			yield return Application.LoadLevelAdditiveAsync(name);
		}
	}

	public static bool SceneLoaded(string name)
	{
		return GameObject.Find(name) != null;
	}

	public static bool UnloadScene(string name)
	{
        GameObject sceneRoot = GameObject.Find(name);
        
		if(sceneRoot == null)
			return false;

        GameObject.Destroy(sceneRoot);

		return true;
	}
}
