/*
 * Drives an enemy vehicle's entry, setup and exit. On init it sets the left or right entry trigger
 * from introAnim. After weapons are added it makes the vehicle render, puts each child transform
 * on the enemy or car-surface layer, passes effectsIndex to a HealthActivateObject, can move the
 * weapons under the vehicle root, and gives the character a default damage receiver. Weight is 999
 * until an exit state plays, then 99999, and once the exit clip passes 90% the spawn node's
 * element is reported complete and the vehicle is removed.
 */
using UnityEngine;

public class AIAction_Vehicle : AIAction
{
    public static int animID_TriggerEnterLeft = Animator.StringToHash("EnterL");
    public static int animID_TriggerEnterRight = Animator.StringToHash("EnterR");
    public static int animID_TriggerExit = Animator.StringToHash("Exit");
    public static int animState_Enter_L_Anim = Animator.StringToHash("Base Layer.Enter_L");
    public static int animState_Idle_L_Anim = Animator.StringToHash("Base Layer.Idle_L");
    public static int animState_Exit_L_Anim = Animator.StringToHash("Base Layer.Exit_L");
    public static int animState_Enter_R_Anim = Animator.StringToHash("Base Layer.Enter_R");
    public static int animState_Idle_R_Anim = Animator.StringToHash("Base Layer.Idle_R");
    public static int animState_Exit_R_Anim = Animator.StringToHash("Base Layer.Exit_R");

    /// <summary>
    /// 0 plays the left entry and 1 the right; any other value sets no entry trigger.
    /// </summary>
    public int introAnim = 0;
    public int effectsIndex = 0;
    public bool reparentMyWeapons = false;

    public override void InitialiseAction()
    {
        base.InitialiseAction();

        if (introAnim == 0)
        {
            ownerBrain.ownerAnim.SetTrigger(animID_TriggerEnterLeft);
        }
        else if (introAnim == 1)
        {
            ownerBrain.ownerAnim.SetTrigger(animID_TriggerEnterRight);
        }
    }

    public override void PostWeaponAdd()
    {
        ownerBrain.SetRender(true, true);

        Transform[] componentsInChildren = ownerBrain.gameObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform item in componentsInChildren)
        {
            // Children whose name contains "Man" go on the enemy layer and all others, the root
            // included, on the car-surface layer; passing true also reaches inactive children.
            if (item.name.Contains("Man"))
            {
                item.gameObject.layer = (int)Layers.User_Enemy;
            }
            else
            {
                item.gameObject.layer = (int)Layers.User_CarSurface;
            }
        }

        HealthActivateObject controller = ownerBrain.gameObject.GetComponent<HealthActivateObject>();
        if (controller != null)
        {
            controller.activationIndex = effectsIndex;
        }

        if (reparentMyWeapons == true)
        {
            ReparentWeapons();
        }

        SetupHitReceiver();
    }

    public void ReparentWeapons()
    {
        // Only the two weapon slots are checked, and empty slots are skipped.
        for (int i = 0; i < 2; i++)
        {
            if (ownerBrain.ownerEnemyController.weapon[i] != null)
            {
                ownerBrain.ownerEnemyController.weapon[i].parent = ownerBrain.transform.transform;
            }
        }
    }

    private void SetupHitReceiver()
    {
        // A receiver is built only when the character has none, so one assigned earlier is kept.
        if (ownerBrain != null && ownerBrain.ownerChar != null && ownerBrain.ownerChar.damageHandlerRef == null)
        {
            DamageHandler reciever = new DamageHandler();
            reciever.ParseReceiver("BASE%100 vehicle_ON vehiclepvp_ON");
            ownerBrain.ownerChar.damageHandlerRef = reciever;
        }
    }

    protected override int EvaluateWeight()
    {
        if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Exit_L_Anim ||
            ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Exit_R_Anim)
        {
            // normalizedTime above 0.9 means more than 90% of the exit clip has played.
            if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
            {
                ActionElement.OnElementComplete(ownerBrain.spawnNode.gameObject);
                ownerBrain.HandleRemoval(false);
            }
            return 99999;
        }
        return 999;
    }

    public override string ActionName()
    {
        return "AIAction_Vehicle";
    }

    public override string ActionTokenName()
    {
        return "vehicle";
    }
}
