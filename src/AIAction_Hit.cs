/*
 * Plays hit reactions and keeps the action dominant while the Hit animation runs. ActionProcessHit
 * marks the enemy as hit, triggers the reaction animation only on every (reactCount+1)th eligible
 * hit, and drains the raid boss health bar for bosses. EvaluateWeight returns 1500 while the Hit
 * state is current or next, then clears the flag.
 */
using UnityEngine;
using System;

public class AIAction_Hit : AIAction
{
    static int animID_Hit = Animator.StringToHash("Hit");
    static int hitState = Animator.StringToHash("Base Layer.Hit");

    int reactCounter;
    public int reactCount;

    bool beenHit;

    public override void InitialiseAction()
    {
        ownerBrain.ownerAnim.SetFloat(AIBrainManager.animID_RandomAnim, UnityEngine.Random.Range(1, 4));
        base.InitialiseAction();
    }

    protected override int EvaluateWeight()
    {
        if (beenHit && !ownerBrain.isDead())
        {
            if (ownerBrain.ownerChar.nextBaseState.nameHash == hitState || ownerBrain.ownerChar.currentBaseState.nameHash == hitState)
                return 1500;
            { 
                beenHit = false;
                return 0;
            }
        }

        return 0;
    }

    public override string ActionName()
    {
        return "AIAction_Hit";
    }

    public override string ActionTokenName()
    {
        return "hit";
    }

    public override bool ActionProcessHit(HitInfo hitInfo)
    {
        if (!beenHit)
        {
            if (ownerBrain.okToShoot && ownerBrain.okToHitReact)
            {
                reactCounter++;
                // For example, with reactCount 2, the 3rd, 6th and so on eligible hits play the
                // animation. A negative reactCount turns reactions off.
                if (reactCounter > reactCount && reactCount >= 0)
                {
                    ownerBrain.ownerAnim.SetTrigger(AIBrainManager.animID_HitTrigger);
                    ownerBrain.ownerAnim.SetFloat(AIBrainManager.animID_Hit, 1);
                    reactCounter = 0;
                }
            }
            ownerBrain.ownerAnim.SetBool(AIBrainManager.animID_IsAlert, true);
        }

        beenHit = true;

        // boss health bar raid!!
        if (ownerBrain.enemyType == AIBrain.EnemyType.Boss)
        {
            // Runs on every hit, including those that arrive while beenHit is already set.
            HUD_HealthBarRaidBoss.AdjustHealth(-hitInfo.GetHitDamage());
        }

        return false;
    }
}
