/*
 * Blends the left hand onto the primary weapon's left-hand locator through the animator's IK pass.
 * PostWeaponAdd finds the locator and subscribes OnAnimatorIK to the child IKProxy's event. Each
 * IK pass then eases the influence 25% toward a target weight taken from an animator curve or from
 * the current state.
 */
using UnityEngine;

public class AIAction_IKHands : AIAction
{
    public static int animState_Fire = Animator.StringToHash("Base Layer.Fire");
    public static int animState_Walk = Animator.StringToHash("Base Layer.Walk");
    public static int animState_SpawnAnim = Animator.StringToHash("Base Layer.SpawnAnim");
    protected Transform ikLeftHandTarget = null;

    public bool useAnimCurve = false;

    protected static int animVAR_Curve_IKHandWeight = Animator.StringToHash("IKHandWeight");

    float IKInfluence_Left = 1f;
    float targetIKInfluence_Left = 1f;

    float GetIKTargetWeight()
    {
        // A dead enemy gets weight 0.
        if (ownerBrain.isDead())
            return 0;

        if (useAnimCurve)
        {
            // invert the curve in the animation so 1 is blend out
            float curveWeight = 1f - ownerBrain.ownerAnim.GetFloat(animVAR_Curve_IKHandWeight);
            return curveWeight;
        }

        else
        {

            if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Fire ||
                ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Walk)
            {
                return 1f;
            }
            if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_SpawnAnim)
            {
                // Entering SpawnAnim zeroes the current influence as well, so the hand releases at
                // once instead of easing out.
                IKInfluence_Left = targetIKInfluence_Left = 0f;
                return 0f;
            }
            return 0f;
        }
    }

    public override void InitialiseAction()
    {
        base.InitialiseAction();
    }

    public override void PostWeaponAdd()
    {
        if (ownerBrain.ownerEnemyController.weaponProjectile[0] != null)
            ikLeftHandTarget = ownerBrain.ownerEnemyController.weaponProjectile[0].leftHandLocator;

        // hook into the animator IK event
        IKProxy proxy = ownerBrain.GetComponentInChildren< IKProxy >();
        if( proxy != null)
        {
            // Without an IKProxy child, OnAnimatorIK is never hooked up and no IK is applied.
            proxy.onAnimatorIKEvent += this.OnAnimatorIK;
        }
    }

    protected override int EvaluateWeight()
    {
        return 999;
    }

    public override string ActionName()
    {
        return "AIAction_IKHands";
    }

    public override string ActionTokenName()
    {
        return "ikhands";
    }

    public void OnAnimatorIK(int layerIndex)
    {
        if (ikLeftHandTarget != null)
        {
            targetIKInfluence_Left = GetIKTargetWeight();

            // From 1 toward 0, successive passes give 0.75, then 0.5625, and so on.
            IKInfluence_Left = Mathf.Lerp(IKInfluence_Left, targetIKInfluence_Left, 0.25f);

            ownerBrain.ownerAnim.SetIKPosition(AvatarIKGoal.LeftHand, ikLeftHandTarget.position);
            ownerBrain.ownerAnim.SetIKPositionWeight(AvatarIKGoal.LeftHand, IKInfluence_Left);
        }
    }
}
