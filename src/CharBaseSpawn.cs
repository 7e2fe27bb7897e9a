/*
 * Base for enemy spawn points that an object pool may reuse. Start snapshots spawnTime,
 * respawnTime and respawnCount once. When the pool retires the object, RestoreInitialState writes
 * them back, clears hasSpawned and sets the saved active state. Deactivate destroys the spawned
 * character and zeroes respawnCount, so CheckComplete can report the point finished once it has
 * spawned.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CharBaseSpawn : MonoBehaviour, IPoolRecycleable
{
	public enum SpawnTimeRandomBehaviour
	{
		UseSpawnTime,
		OverwriteWithRandom,
		AddToRandom
	}

	private RuntimeAnimatorController animController;

	public RuntimeAnimatorController AnimController {
		get { return animController; }
		set { animController = value; }
	}

	public bool displayBrainDebug = false;
	public bool useAIBrain = false;
	public bool isBoss = false;
	public bool isPVP = false;

	public string aiActions = string.Empty;
	public List<string> aiActionChoices = new List<string>(); //certain actions will override the ai config. these are set by think tree

	public float spawnChance = 1.0f;

	public float spawnTime = 0.1f; // seconds
	public SpawnTimeRandomBehaviour spawnTimeBehaviour = SpawnTimeRandomBehaviour.OverwriteWithRandom;
	public float respawnTime = 0.1f; // seconds
	public float respawnCount = 1000.0f;
	public string enemyDeck = "grunt";
	public string debugEnemyArchetype = string.Empty; //keep empty by default, when set in the editor will always spawn specified enemy AI type.. A.I will change based on this string
	public bool hasShadow = true;
	/// <summary>
	/// RestoreInitialState applies this; it stays true unless CacheInitialState is called with
	/// fromAwake true.
	/// </summary>
	bool activeInitial = true;

	public bool hasSpawned = false;

	protected Transform character;					
	protected CharController charController;	

	public CoverPoint plyCover {get; protected set;}
	public Transform coverCamera {get; protected set;}

	public bool eventSpecialTarget = false;

	public List<Transform> positionPoints = new List<Transform>();  //positions the character should stick to on level load

	/// <summary>
	/// Once set, CacheInitialState does nothing until ForceCacheInitialState clears it.
	/// </summary>
	bool stateCached = false;
	float spawnTimeInitial = 0.0f;
	float respawnTimeInitial = 0.0f;
	float respawnCountInitial = 0.0f;
	
	public void OnWillSaveScene()
	{
		debugEnemyArchetype = string.Empty;
	}

	
	public virtual void Start()
	{
		CacheInitialState();
	}


	//poolable callbacks
	public void PoolObject_Warmup() {}

	public void PoolObject_Start()
	{
	}

	public void PoolObject_OnDestroy()
	{
		RestoreInitialState();
	}

	public void ForceCacheInitialState()
	{
		// Takes the current values as the new initial state; the active state is not read again.
		stateCached = false;
		CacheInitialState( false );
	}

	public virtual void CacheInitialState( bool fromAwake = false )
	{
		if(!stateCached) 
		{
			spawnTimeInitial = spawnTime;
			respawnTimeInitial = respawnTime;
			respawnCountInitial = respawnCount;
            hasSpawned = false;
            stateCached = true;

			if(fromAwake)
			{
				activeInitial = gameObject.activeSelf;
			}
		}
	}

	public virtual void RestoreInitialState()
	{
		// With nothing cached yet, the current values become the initial ones, so only hasSpawned
		// and the active state change.
		if(!stateCached)
		{
			CacheInitialState();
		}

		spawnTime = spawnTimeInitial;
		respawnTime = respawnTimeInitial;
		respawnCount = respawnCountInitial;
        hasSpawned = false;

		gameObject.SetActive(activeInitial);
	}

	public virtual void Deactivate()
	{
		if(character != null)
		{
			// The reference is cleared at once, although Destroy completes later, so CheckComplete
			// sees no character immediately; respawnCount is zeroed only when a character existed.
			Destroy( character.gameObject );
			character = null;
			charController = null;
			respawnCount = 0.0f;
		}
	}

	protected virtual bool CheckComplete()
	{
		// Exact comparison; Deactivate writes exactly 0, so after it runs on a point that has
		// spawned, all three conditions hold.
		return respawnCount == 0 && hasSpawned && character == null;
	}
	
	protected virtual void CreateCharController()
	{
		// Requires character to be set.
		charController = character.gameObject.GetComponent<CharController>();
	}

	protected virtual void RecreateCharAnimController() {}
	
	public virtual void Update()
	{
		// Debug.Break pauses the editor, so a subclass that doesn't override Update pauses it
		// every frame.
		Debug.Break();
	}

	protected virtual PartitionID CharacterPartition()
	{
		return PartitionID.Enemy;
	}

	public CharController GetCharController(){
		return charController;
	}

	public virtual bool PVPSpawnPoint(){
		return false;
	}
}
