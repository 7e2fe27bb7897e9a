/*
 * Finds an existing component of type T on first request and caches it in a static shared by that
 * type. It never creates one, so Instance can return null.
 */
#pragma warning disable 108, 162

using UnityEngine;


public abstract class MonoSingletonBase : MonoBehaviour
{
	protected MonoSingletonBase()
	{
	}
}

public abstract class MonoSingleton< T > : MonoSingletonBase where T : MonoSingleton<T>
{
	protected MonoSingleton()
	{
	}

	// only access directly if you have a valid reference, and you know whats going on
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				// we only care about finding an objects local instance
				// we don't care about finding instances of auto generate objects in the scene

				// this is the prefered method though it seems to be allowed to FindObjectOfType mulple times (despite the documents statement)
				instance = FindObjectOfType( typeof(T) ) as T;

				// look for the resources version, we may have gotten the _GameLogic version, which has no parent
				if (instance == null)
				{
					// This fallback also sees inactive objects and assets, and keeps the first one
					// that has a parent transform.
					T[] allocatedLevels = Resources.FindObjectsOfTypeAll<T>();

					// find the "in-game (ie parented)" object
					for (int i = 0; i < allocatedLevels.Length; ++i)
					{
						if (allocatedLevels[i].transform.parent != null)
						{
							instance = allocatedLevels[i];
							break;
						}
					}
				}
			}
			
			return instance;
		}
	}

	public virtual void OnDestroy()
	{
		// Clearing the cache makes the next Instance read search for the object again.
		instance = null;
	}
	
	public static bool ValidInstance(bool canCreate = false)
	{
		// Without canCreate only the cache is checked; with it, Instance runs its search, which
		// still creates nothing.
		if(canCreate == false)
		{
			return instance != null;
		}
		
		return Instance != null;
	}
}
