/*
 * Lazily builds a single component of type T on its own GameObject under the shared
 * SingletonGlobals root. Instance calls Create whenever the static cache is empty, and OnCreate
 * runs after the object is parented. Statics belong to each closed generic type, so every T has
 * its own instance and quit flag.
 */
#pragma warning disable 108, 162

using UnityEngine;


public abstract class MonoSingletonAuto< T > : MonoSingletonBase where T : MonoSingletonAuto<T>
{
	protected MonoSingletonAuto()
	{
	}

	static bool applicationQuit = false;
	
	// only access directly if you have a valid reference, and you know whats going on
	private static T instance;
	
	public static void Create()
	{
		if (instance == null)
		{
			// someone requested a reference to us from OnDestroy, return nothing and do not try to recreate
			if (applicationQuit == true)
			{
				return;
			}

			GameObject empty = SingletonGlobals.SingletonRoot();
			// The name is prefixed with the next CreateIndex, so after Init the first singleton
			// made is called "[0] " plus its type name.
			instance = (new GameObject(
				"[" + SingletonGlobals.CreateIndex + "] " + typeof(T).ToString(), 
				typeof(T))
				).GetComponent<T>();

			instance.transform.parent = empty.transform;

			instance.OnCreate();
		}
	}

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				Create();
			}

			return instance;
		}
	}
	
	// this function should never create a singleton
	public static bool ValidInstance()
	{
		return instance != null;
	}

	private void OnDestroy()
	{
		instance = null;
	}
	
	public virtual void OnCreate()
	{
	}

	/// <summary>
	/// Nothing here clears this flag; afterwards Create returns early, and Instance returns null
	/// instead of building an object.
	/// </summary>
	private void OnApplicationQuit()
	{
		// we want to keep this condition around as Unity needs to kill off all the support system objects
		// but we don't want to have it recreate instance during the OnDestroy of the system support objects during the app cleanup task
		// we also want to rely on the fact that if code during cleanup requests System.Instace then we will auto create
		applicationQuit = true;
	}
}
