/*
 * Owns the persistent root GameObject that every created or manually added singleton is parented
 * under, plus the counters that prefix their names. SingletonRoot builds the root lazily, and the
 * SingletonRoot component's OnDestroy clears the cached reference through OnDestroySingletonRoot,
 * so the next request builds a fresh root.
 */
using System.Linq;

#pragma warning disable 108, 162, 169

using UnityEngine;
using System;

public static class SingletonGlobals
{
	private static int createIndex = 0;
	/// <summary>
	/// manualAddIndex starts at 9000 only after Init runs; before that it is 0.
	/// </summary>
	public static void Init()
	{
		createIndex = 0;
		manualAddIndex = 9000;
	}
	
	public static int CreateIndex
	{
		get
		{
			// This is a post-increment read: the first read returns 0 and every read advances the
			// counter, so reading it twice uses up two numbers.
			++createIndex;
			
			return createIndex - 1;
		}
	}
	
	private static int manualAddIndex = 0;

	private static GameObject singletonRoot;
	public static GameObject SingletonRoot( )
	{
		if( singletonRoot == null )
		{
			// Besides SingletonRoot, the root carries DestroyOnSave, and the "!" name is replaced
			// by one that holds the instance ID.
			singletonRoot = new GameObject( "!", typeof( SingletonRoot ), typeof( ZALVATIA.DestroyOnSave ) );

			singletonRoot.name = "[Singletons " + singletonRoot.GetInstanceID( ) + "]";

			// if we are going to keep any singletons around don't mess with this
			// I put this here as most of our systems like online/offline are persistent, and they dynamically create all their singletons
			MonoBehaviour.DontDestroyOnLoad( singletonRoot );
		}
		
		return singletonRoot;
	}
	
	public static void ManualAddSingleton( GameObject go )
	{
		// Objects without any MonoSingletonBase component are logged and left untouched. Others
		// lose the "(Clone)" suffix, get the manual index as a prefix and move under the root.
		if( !go.GetComponent< MonoSingletonBase >( ) )
		{
			Debug.LogError(go.name + " is not a singleton!");
			return;
		}
		
		go.name = "[" + manualAddIndex + "] " + go.name.Replace("(Clone)", String.Empty);
		go.transform.parent = SingletonRoot().transform;
		
		++manualAddIndex;
	}

	public static void OnDestroySingletonRoot( )
	{
		singletonRoot = null;
	}

	public static void DoubletonSafetyCheck( )
	{
		MonoBehaviour[] items = Resources.FindObjectsOfTypeAll( typeof( MonoSingletonBase ) ) as MonoBehaviour[];

		foreach( MonoBehaviour item in items )
		{
			MonoBehaviour[] singletons = Resources.FindObjectsOfTypeAll( item.GetType( ) ) as MonoBehaviour[];

			// special case for singletons that get deleted with save loading and other messages
			singletons = ( from x in singletons where x.transform.parent != null select x ).ToArray( );

			if( singletons.Length > 1 )
			{
			}
		}
	}

	public static void DebugDumpSingletons( string msg = "", bool dumpAll = false )
	{
		// dump all singeltons
		MonoSingletonBase[] singletons = Resources.FindObjectsOfTypeAll< MonoSingletonBase >( );

		if( dumpAll == true )
		{
			for( int i = 0 ; i < singletons.Length ; ++i )
			{
			}
		}

		ZALVATIA.DestroyOnSave[] doslist = Resources.FindObjectsOfTypeAll( typeof( ZALVATIA.DestroyOnSave ) ) as ZALVATIA.DestroyOnSave[];

		if( dumpAll == true )
		{
			for( int i = 0 ; i < doslist.Length ; ++i )
			{
			}
		}
	}
}

public class SingletonRoot : MonoBehaviour
{
	public bool editCreated = false;

	private void OnDestroy()
	{
		SingletonGlobals.OnDestroySingletonRoot( );
	}
}
