/*
 * Holds an enemy vehicle until the scene's spawns are out, then sends it away. After weapons are
 * added it hides the renderers under two named turret mounts. A state machine moves from Entering
 * to Decamping on the first animation event, which also collects the EnemyBaseSpawn nodes under
 * the ActionSceneCounter on the spawn node's parent. Once enough have spawned it waits exitDelay
 * seconds and sets the exit trigger. Every update also resets the vehicle's health to a large
 * fixed value.
 */
using UnityEngine;

public class AIAction_VehicleDecamp : AIAction
{
    enum DecampAction
    {
        Entering,
        Decamping,
        PreparingExit,
        Exiting,
    }

    private bool okToContinue = false;
    private bool hasContinued = false;
    private EnemyBaseSpawn[] spawnList;
    private DecampAction decampAction = DecampAction.Entering;
    /// <summary>
    /// Seconds spent in PreparingExit; reset to zero when that state is entered.
    /// </summary>
    private float exitDelayCount;

    public float exitDelay = 1.0f;
    public ActionSceneCounter actionScene;

    public override void InitialiseAction()
    {
        base.InitialiseAction();
    }

    public override void PostWeaponAdd()
    {
        HideTurret("APC_Turret_Mount");
        HideTurret("VEH_APC_MissileMountSingle");
    }

    private void HideTurret(string TurretName)
    {
        Transform mModel = Helper.FindInChildren(ownerBrain.transform, TurretName);
        if (mModel != null)
        {
            Renderer[] flares = mModel.gameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer c in flares)
            {
                c.enabled = false;
            }
        }
    }


    private void InitialiseSpawnList()
    {
        // Spawns are looked up under the spawn node's parent; if that parent is missing or has no
        // ActionSceneCounter, spawnList stays unset.
        Transform scene = ownerBrain.spawnNode.transform.parent;
        if (scene != null)
        {
            actionScene = scene.GetComponent<ActionSceneCounter>();
            if (actionScene != null)
            {
                spawnList = actionScene.GetComponentsInChildren<EnemyBaseSpawn>(true);
            }
        }
    }

    protected override int EvaluateWeight()
    {
        return 99999;
    }

    public override void BrainAwakeUpdate()
    {
        switch (decampAction)
        {
            case DecampAction.Entering:
                break;
            case DecampAction.Decamping:
                if (AllEnemiesSpawned())
                {
                    decampAction = DecampAction.PreparingExit;
                    exitDelayCount = 0.0f;
                }
                break;
            case DecampAction.PreparingExit:

                // The trigger is set only once the count exceeds exitDelay; with exitDelay 1 and
                // 0.02-second frames that takes about 50 updates.
                if (exitDelayCount > exitDelay)
                {
                    ownerBrain.ownerAnim.SetTrigger(AIAction_Vehicle.animID_TriggerExit);
                    decampAction = DecampAction.Exiting;
                }
                else
                {
                    exitDelayCount += Time.deltaTime;
                }
                break;

            case DecampAction.Exiting:
                break;
        }


        // Health is reset on every update rather than once, so damage taken between updates is
        // undone.
        if (ownerBrain.ownerChar.healthComponent != null)
        {
            ownerBrain.ownerChar.healthComponent.health = 10000000.0f;
        }
    }

    /// <summary>
    /// Decides whether the vehicle may leave. PVP spawn nodes other than this vehicle's own mark
    /// pvpFound and, if spawned, add to aliveCount. With any found, leaving needs at least
    /// numCompletionsRequired - 1 spawned, e.g. 4 required needs 3. With none found it waits for
    /// the scene's Complete flag.
    /// </summary>
    private bool AllEnemiesSpawned()
    {
        bool isOK = true;
        bool pvpFound = false;
        int aliveCount = 0;
        foreach (EnemyBaseSpawn item in spawnList)
        {
            if (item.isPVP)
            {
                if (item != ownerBrain.spawnNode)
                {
                    pvpFound = true;
                    if (item.hasSpawned)
                    {
                        aliveCount++;
                    }
                }
            }
        }

        if (pvpFound)
        {
            return (aliveCount >= (actionScene.numCompletionsRequired - 1));
        }

        return actionScene.Complete;
    }

    public override void OnAnimEvent_AIBrainHandler(int i)
    {
        // Only the first animation event acts; later events leave the state unchanged.
        if (decampAction == DecampAction.Entering)
        {
            InitialiseSpawnList();
            decampAction = DecampAction.Decamping;
        }
    }

    public override string ActionStatus()
    {
        string Status = base.ActionStatus() + string.Format(" {0}", decampAction.ToString());
        return Status;
    }


    public override string ActionName()
    {
        return "AIAction_VehicleDecamp";
    }

    public override string ActionTokenName()
    {
        return "vehicledecamp";
    }
}
