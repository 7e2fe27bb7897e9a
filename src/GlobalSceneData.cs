/*
 * Sets up the shared global scenes once. It clones the parentless object named "Global Scenes",
 * found among all loaded objects including inactive ones, and files the copy in the scene-group
 * partition. It then starts the copy's SceneGroup loading and waits frame by frame until the group
 * reports Loaded. A static ready flag makes later calls do nothing, and the project hook runs
 * exactly once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public sealed class GlobalSceneData 
{
    static GameObject globalScenes;
    static bool globalScenesReady = false;

    public static GameObject GlobalScenes
    {
        get
        {
            return globalScenes;
        }
    }

    public static bool GlobalScenesReady
    {
        get
        {
            return globalScenesReady;
        }
    }

    public static IEnumerator LoadGlobalScenes()
    {
        if (!globalScenesReady)
        {
            // Precondition: a parentless object named "Global Scenes" must already be loaded,
            // because FindGlobalSceneObject returns null when nothing matches.
            globalScenes = GameObject.Instantiate(FindGlobalSceneObject()) as GameObject;
            // Removes the suffix Instantiate adds, so the copy carries the same name as its
            // source.
            globalScenes.name = globalScenes.name.Replace("(Clone)", String.Empty);

            SceneManager.AddToPartition(globalScenes.transform, PartitionID.SceneGroups);

            SceneGroup scenes = globalScenes.GetComponent<SceneGroup>();
            scenes.LoadAsync();
            
            while(!scenes.Loaded)
            {                
                yield return Core.WaitForEndOfFrame;
            }
          
            yield return Core.WaitForEndOfFrame;
            OnGlobalScenesLoaded();           
        }
    }

    static GameObject FindGlobalSceneObject()
    {        
        UnityEngine.Object[] objs = Resources.FindObjectsOfTypeAll(typeof(GameObject));

        foreach (GameObject obj in objs)
        {
            // The parent check excludes same-named children nested inside other hierarchies.
            if (obj.transform.parent == null && obj.name == "Global Scenes")
            {
                return obj;
            }
        }

        return null;
    }

    static void OnGlobalScenesLoaded()
    {
        // The flag is set only after the hook returns, so it is still false while
        // ProjectGlobals.OnGlobalScenesLoaded runs.
        if (!globalScenesReady)
        {
            ProjectGlobals.OnGlobalScenesLoaded();            
            globalScenesReady = true;
        }
    }
}
