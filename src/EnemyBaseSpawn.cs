/*
 * Spawn point that keeps one enemy alive at a time. Whenever the slot is empty and the spawn timer
 * has run out, it asks EnemyManager for a new enemy, until respawnCount is used up. The spawned
 * enemy reports its removal through OnSpawnedEnemyDestroyed, which clears the slot and resets the
 * timer. Once the last enemy is gone, Update reports completion to the action scene and
 * deactivates this node.
 */
using UnityEngine;

public abstract class EnemyBaseSpawn : ArmedCharBaseSpawn
{
	public 			spawnType 	spawnAnim;
    public Transform enemy { get; set; }
    public EnemyBaseController enemyController { get; set; }
	private			bool		sendCompletionForEachKill;
    public bool forceSpawn;
    public bool sendMessageOnCompleteHACK = true;
    public float fadeInTime { get; set; }

    public virtual bool DefaultIsUnarmed()
    {
        return false;
    }

    public virtual bool DefaultIsDualWield()
    {
        return false;
    }
	
	public void Awake()
	{
		// Spawn points under an ActionSceneCounter report each kill;
		// EnemyBaseController.SignalActionSceneOnDeath reads this flag back.
		ActionElement actionElement = this.gameObject.GetComponent<ActionElement>();
		if ( actionElement )
		{
			ActionScene scene = actionElement.FindParentScene();
			if ( scene && scene is ActionSceneCounter )
			{
				sendCompletionForEachKill = true;
			}
		}
	}
	
    public override void Start()
    {
        base.Start();
        fadeInTime = 0;
    }
    public enum deathType
    {
        None,
        A,
        D,
        C,
        F,
        Explosion,
        Ledge,
    };

    //---------------------------------------------------------------------------------------
    public enum spawnType
    {
        /// <summary>
        /// None is -1, so the first real animation, Ambush_A, is 0.
        /// </summary>
        None = -1,
		Ambush_A,
		Ambush_B,
		StCornerL_A,
		StCornerR_A,
		StVault_F,
		CrEnterLow,
		Heli_A,
		Heli_B,           
		Door_A,
		CornerStep_L_B,
		CornerStep_R_B,
		Truck_A,
        StandUp,
        StStepOutL,
        StStepOutR,
	    Stairs_Patrol,
		Stairs_Sprint,
	    Vault_L,
        Vault_R
    };

	public override void Deactivate()
	{
		// Acts only when an enemy is present; zeroing respawnCount stops further spawns.
		if(enemy != null)
		{
			if (!SceneManager.ObjectPools.Destroy(enemy.gameObject))
				GameObject.Destroy(enemy.gameObject);
			enemy					= null;
			enemyController			= null;
			respawnCount			= 0;
		}
	}

    protected virtual void RecreateEnemyAnimController()
    {
        
    }

	protected override bool CheckComplete ()
	{
		// Counts as complete only after the respawns are used up and a spawn was recorded, and
		// then only once the enemy is gone or dead.
		if( respawnCount == 0 && hasSpawned )
		{
			if ( enemy == null )
			{
				// disappeared
				return true;
			}

			if( enemyController && enemyController.IsDead() )
			{
				// dead
				return true;	
			}
		}
		return false;
	}

    public virtual bool ForceSpawn()
    {
        return forceSpawn;
    }
	
    public override void Update()
	{
        if (CheckComplete())
        {
            // A complete node whose dead enemy still exists does nothing until the enemy's removal
            // clears the reference.
            if (enemy == null)
            {
                if ( sendMessageOnCompleteHACK )
                {
                    ActionElement.OnElementComplete(this.gameObject);
                }
                gameObject.SetActive(false);
                return;
            }
        }
        else
        {
		    CheckSpawningNewEnemy();		
        }
	}
	
	public void OnSpawnedEnemyDestroyed()
	{
		// With respawns left, the timer restarts from respawnTime; otherwise it keeps its current
		// value.
		if(this.respawnCount > 0)
		{
			spawnTime			=	respawnTime;
		}
		enemy 			= null;
		enemyController = null;

		character		= null;
		charController	= null;
	}

	protected virtual void CheckSpawningNewEnemy()
	{
		if ( enemy == null )
		{
		    spawnTime -= Time.deltaTime;
			if(spawnTime < 0)
			{
				// A failed spawn retries after 0.1 to 0.25 s. hasSpawned is set here only when
				// respawnCount was positive before the spawn.
				if ( !EnemyManager.SpawnEnemy( this ) )
				{
                    // we didnt successfully spawn the enemy so wait a little bit and then try spawning again
		            spawnTime = Random.Range( 0.1f, 0.25f );
				}
				else
				{
					if(respawnCount > 0)
					{
						respawnCount--;
						hasSpawned = true;
					}
				}
			}
		}
	}
	
	public EnemyBaseController GetEnemyController()
	{
		return enemyController;
	}
	
	public bool GetSendCompletionForEachKill()
	{
		return sendCompletionForEachKill;
	}

	private void SetAlpha(float a)
	{
		if(a < 0)
		{
			a = 0;
		}
		else if(a > 1)
		{
			a = 1;
		}
		
		Renderer[] renderers = enemy.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			Color color = renderer.material.color;
			
			color.a = a;
						
			renderer.material.color = color;
		}
	}
}
