/*
 * Creates the core manager singletons once at startup and caches shared yield instructions, so
 * coroutines reuse them instead of allocating new ones. It also provides a coroutine that frees
 * unused assets and then forces a garbage collection. A diagnostic walks every loaded assembly and
 * logs each class it finds.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Reflection;
using Debug = UnityEngine.Debug;

public static class Core
{
    static Sprite forceSpriteRef;
    static SpriteRenderer forceSpriteRendererRef;

	public static YieldInstruction WaitForEndOfFrame
	{
		get 
		{
			return waitForEndOfFrame;
		}
	}

	public static YieldInstruction WaitForFixedUpdate
	{
		get 
		{
			return waitForFixedUpdate;
		}
	}
	
	static bool coreInitialized = false;

	public static void Init()
	{		
        // The guard makes repeated Init calls harmless; singletons are created only on the first
        // call.
        if (!coreInitialized)
        {
            SingletonGlobals.Init();
            MonoSingletonAuto<DeviceSettings>.Create();
            MonoSingletonAuto<TimeManager>.Create();
            ProjectGlobals.CreateManagers();
            // SceneManager is created last, after the project's own managers.
            MonoSingletonAuto<SceneManager>.Create();          
            coreInitialized = true;
        }
    }
	
    public static IEnumerator UnloadUnusedAssets()
    {
        // Assets are released first, with a frame between steps, so the objects they leave
        // unreferenced can be reclaimed when System.GC.Collect runs.
        yield return Resources.UnloadUnusedAssets();
        yield return WaitForEndOfFrame;

        System.GC.Collect();

        yield return WaitForEndOfFrame;
    }
	
	/// <summary>
	/// Static field initializers run before these fields are first read, so the properties above
	/// never return null.
	/// </summary>
	static YieldInstruction waitForEndOfFrame = new WaitForEndOfFrame();
	static YieldInstruction waitForFixedUpdate = new WaitForFixedUpdate();
	
    public static void DumpClasses()
    {
        foreach (Assembly currentAssembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type[] types = currentAssembly.GetTypes();
            
            foreach (Type type in types)
            {
                if (type.IsClass)
                {
                    Debug.LogError("Assembly : " + currentAssembly.FullName + " Class : " + type.Name);
                }
            }
        }
    }
}
