/*
 * Spawn point variant whose spawns must pass a random chance test, with the timer restarting from
 * respawnTime after each success. It also holds editor-only annotation state that is not
 * serialized and is reset before a scene save.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyBrainSpawn : EnemyBaseSpawn
{
    public  string          annotation            = "";
    [System.NonSerialized]  public bool editorInSelection       = false;
    [System.NonSerialized]  public bool  annotationShow          = true;
    [System.NonSerialized]  public bool  annotateTriggerName     = false;
    [System.NonSerialized]  public bool  annotatePosition         = false;
    [System.NonSerialized]  public bool  annotatePath             = false;
    [System.NonSerialized]  public List< GameObject > editorPathVisualisation = new List< GameObject >( );

    public GameObject interactObject; // virtual mark point in mananger (BS_Wait_Pos, BS_Interact_Object)
	
    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

	protected override void CheckSpawningNewEnemy()
	{
        // Unlike the base version, the timer counts down even while an enemy is alive.
        spawnTime -= Time.deltaTime;
		if (enemy == null && spawnTime < 0)
		{
			// Random.Range(0f, 0.99f) never exceeds 0.99, so spawnChance 1 always passes and 0
			// never does. A failed roll zeroes respawnCount, which ends respawns. A failed
			// SpawnEnemy leaves spawnTime below 0, so it retries on the next frame.
			if (Random.Range(0f, 0.99f) < spawnChance)
			{
				if( EnemyManager.SpawnEnemy(this) )
				{
                    spawnTime = respawnTime;
					if(respawnCount > 0)
					{
						respawnCount--;
						hasSpawned = true;
					}
				}
			}
			else
			{
				respawnCount = 0;
			}
		}
	}

    // ref: editor
    public void OnWillSaveScene()
    {
        editorPathVisualisation.Clear();
        editorInSelection = false;
    }

}
