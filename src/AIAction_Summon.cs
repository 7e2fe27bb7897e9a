/*
 * Makes an enemy summon on a repeating countdown. While its animator is in one of the fire states,
 * a timer taken from summonRange counts down; at zero the enemy stops firing, the summon trigger
 * is set and weapons are reloaded at once. Animation event 1002 then counts the summon, bumps the
 * spawn node's TriggerCounter if LateInit found one, and draws a new delay. Summons stop once
 * summonCounter reaches summonCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIAction_Summon : AIAction
{
    private static int animID_Summon = Animator.StringToHash("Summon");
    private static int SummonState = Animator.StringToHash("Base Layer.Summon");
    public static int animID_SummonTrigger = Animator.StringToHash("SummonTrigger");

    /// <summary>
    /// Delay bounds in seconds: two or more entries give a random delay between the first two, one
    /// entry a fixed delay, and no entries keep the 10-second default.
    /// </summary>
    public List<float> summonRange = new List<float>();
    public int summonCount = 1;

    private bool beenSummon = false;
    private int summonCounter = 0;
    private float summonTimer = 0.0f;
    private float summonTime = 10.0f;

    private TriggerLinks triggers;
    private TriggerCounter triggerCounter;

    public EnemyBaseController enemyController;

    public override void InitialiseAction()
    {
        base.InitialiseAction();

        enemyController = ownerBrain.GetComponent<EnemyBaseController>();

        SetSummonTime();
    }

    /// <summary>
    /// Picks the delay and restarts the countdown, e.g. summonRange {5, 8} gives a timer between 5
    /// and 8, while {6} gives exactly 6.
    /// </summary>
    void SetSummonTime()
    {
        if (summonRange.Count > 1)
        {
            summonTime = Random.Range(summonRange[0], summonRange[1]);
        }
        else if (summonRange.Count > 0)
        {
            summonTime = summonRange[0];
        }
        summonTimer = summonTime;
    }

    public override void LateInit()
    {
        if (ownerBrain.spawnNode != null)
        {
            triggers = ownerBrain.spawnNode.GetComponent<TriggerLinks>();
            if (triggers != null)
            {
                triggerCounter = triggers.GetComponent<TriggerCounter>();
            }
        }
    }

    protected override int EvaluateWeight()
    {
        // While the summon animation plays, firing is stopped on every evaluation and the summon
        // weight is returned.
        if (ownerBrain.ownerChar.currentBaseState.nameHash == SummonState)
        {
            enemyController.StopFireDeterminisitic();
            return (int)ActionWeights.SUMMON;
        }

        return 999;
    }

    public override string ActionName()
    {
        return "AIAction_Summon";
    }

    public override string ActionTokenName()
    {
        return "Summon";
    }
    public override string ActionStatus()
    {
        return base.ActionStatus() + string.Format("time {0:0.0}vs{1:0.0} count {2}vs{3}", summonTimer, summonTime, summonCounter, summonCount);
    }

    private bool OKToSummon()
    {
        // The countdown only advances while layer 0 is in one of the two fire states, so time
        // spent in other states does not count.
        bool OKToFire = (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == AIAction_Fire.animState_Fire || ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == AIAction_Fire.animState_FireB);

        return OKToFire;
    }

    public override void BrainAwakeUpdate()
    {
        if (!OKToSummon())
            return;

        // The timer > 0 test sets the trigger only once per countdown: after reaching zero the
        // timer is not restarted until event 1002 calls SetSummonTime.
        if (summonCounter < summonCount && summonTimer > 0.0f)
        {
            summonTimer -= Time.deltaTime;
            if (summonTimer <= 0.0f)
            {
                enemyController.StopFireDeterminisitic();
                ownerBrain.ownerAnim.SetTrigger(animID_SummonTrigger);
                enemyController.ReloadWeaponsForcedInstant();
            }
        }
    }

    public override void OnAnimEvent_AIBrainHandler(int i)
    {
        // A summon is counted on the animation event, not when the trigger is set, so it counts
        // only once the animation reaches that event.
        if (i == 1002)
        {
            if (triggerCounter != null)
                triggerCounter.Increment();
            summonCounter++;
            SetSummonTime();
        }
    }
}
