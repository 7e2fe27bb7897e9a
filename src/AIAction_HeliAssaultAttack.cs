/*
 * Handles the attack phase of a helicopter that has two gun mounts. After weapons are added, each
 * of up to two enemy weapons is reparented under the "Gun1" or "Gun2" child and given its DPS.
 * Every awake frame, both guns aim at the fire position plus a strafe offset and fire their whole
 * clip. The offset sweeps along a line through the target as the first gun's clip drains, and a
 * new line is chosen when a gun runs dry. Fire is allowed only while the animator is in Idle and
 * the character is alive; otherwise EvaluateWeight stops both guns and returns 0.
 */
using UnityEngine;
using System;

public class AIAction_HeliAssaultAttack : AIAction
{

    // animation
    public static int animState_Idle = Animator.StringToHash("Base Layer.Idle");
    public static int animState_Exit = Animator.StringToHash("Base Layer.Exit");

    // weapons
    int activeWeapon = -1;
    /// <summary>
    /// Fraction of gun 0's clip that remains (0 to 1); it sets where along the strafe line the guns
    /// aim.
    /// </summary>
    float firestrafeController = 0f;

    GameObject[] gunParents = new GameObject[2];
    WeaponProjectile[] weaponProjectile = new WeaponProjectile[2];

    public TargetMarker targetMarker;

    /// <summary>
    /// Half-length vector of the strafe line. It is zero until the first reload, so the guns aim
    /// straight at the target until then.
    /// </summary>
    Vector3 firestrafeDirection = Vector3.zero;
    Vector3 firestrafeOffset = Vector3.zero;

    public float gunRotRate = 10;

    public override void InitialiseAction()
    {
        base.InitialiseAction();


    }

    public override void LateInit()
    {
        ownerBrain.vFireAtPos = AIBrainManager.vPlayerPos_Base;
    }

    void CheckForSecondWeapon()
    {
        WeaponDatabase.WeaponInstance wpnInstance = null;
        int secondaryWeaponID = ownerBrain.enemyCard.secondaryWeaponID;

        // An ID of 0 means no secondary weapon. Otherwise the new weapon is set as the
        // controller's second weapon and parented to the character; PostWeaponAdd then moves it
        // under Gun2.
        if (secondaryWeaponID != 0)
        {
            wpnInstance = WeaponDatabase.CreateWeaponInstance(secondaryWeaponID);

            int wpn_externalID = wpnInstance.externalID;
            var wpnInst = MonoSingletonAuto<WeaponManager>.Instance.CreateWeapon(wpnInstance, Weapon.OwnerType.Enemy, ownerBrain.ownerChar.GetCharacterTypeMask());

            if (wpnInst != null)
            {
                ownerBrain.ownerEnemyController.SetWeapon2(wpnInst.transform);
                if (ownerBrain != null && ownerBrain.ownerChar != null )
                {
                    wpnInst.transform.parent = ownerBrain.ownerChar.transform;
                }
            }

        }
    }

    public override void PostWeaponAdd()
    {
        // Must run first so weapon[1] exists before the loop below looks for it.
        CheckForSecondWeapon();

        // Gun 0 gets DPSMin and gun 1 gets DPSMax.
        float[] minMax = new float[2] { ownerBrain.enemyCard.DPSMin, ownerBrain.enemyCard.DPSMax };

        gunParents[0] = Helper.FindInChildren(ownerBrain.gameObject, "Gun1");
        gunParents[1] = Helper.FindInChildren(ownerBrain.gameObject, "Gun2");

        weaponProjectile[0] = null;
        weaponProjectile[1] = null;

        for (int i = 0; i < 2; i++)
        {
            // A gun is wired up only when both the weapon and its mount exist; otherwise its
            // weaponProjectile slot stays null and the later loops skip it.
            if (ownerBrain.ownerEnemyController.weapon[i] != null && gunParents[i] != null)
            {
                // cheat way to get the weapon out of the hand.. 
                ownerBrain.ownerEnemyController.weapon[i].parent = gunParents[i].transform;
                EnemyManager.SetWeaponDPS(ownerBrain.ownerEnemyController.weapon[i].gameObject, minMax[i], ownerBrain.enemyCard.damageWeaponString);
                // Zeroing the local pose after reparenting snaps the weapon exactly onto the
                // mount.
                ownerBrain.ownerEnemyController.weapon[i].transform.localPosition = Vector3.zero;
                ownerBrain.ownerEnemyController.weapon[i].transform.localRotation = Quaternion.identity;

                weaponProjectile[i] = ownerBrain.ownerEnemyController.weaponProjectile[i];

            }

        }
    }

    protected override int EvaluateWeight()
    {
        if (targetMarker)
        {
            // The first evaluation only fetches the TargetMarker; later evaluations update its
            // positioning from the rigidbody centre.
            targetMarker.SetPositioningByRigidBodyCentre();
        }
        else
        {
            targetMarker = ownerBrain.GetComponent<TargetMarker>();
        }

        int animState = ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash;
        // only shoot when idle, i.e landed
        if (animState != animState_Idle)
        {
            ForceWeaponFireOff();
            return 0;
        }

        // don't shoot when dead
        if (ownerBrain.ownerChar.IsDead())
        {
            ForceWeaponFireOff();
            return 0;
        }


        // fairly high weighting, don't let anything else override - just in case
        return 999;
    }

    public override string ActionName()
    {
        return "AIAction_HeliAssaultAttack";
    }

    public override string ActionTokenName()
    {
        return "HeliAssaultAttack";
    }

    public override string ActionStatus()
    {
        return base.ActionStatus();
    }

    public override void BrainAwakeUpdate()
    {
        PointWeaponsAtTarget();
        UpdateFire();
    }

    private void PointWeaponsAtTarget()
    {
        // then track the player!
        Vector3 playerTrackTarget = ownerBrain.vFireAtPos;

        if (weaponProjectile[0] != null)
        {
            // For example, 30 of 60 rounds gives 0.5, which puts the offset at the midpoint of the
            // strafe line (zero). A full clip aims at target + firestrafeDirection, and an empty
            // clip aims at target − firestrafeDirection.
            double percentage = (double)weaponProjectile[0].GetCurrentClipAmmo() / (double)weaponProjectile[0].GetClipCapacity(false, true);
            firestrafeController = (float)percentage;
        }

        firestrafeOffset = Vector3.Lerp(-firestrafeDirection, firestrafeDirection, firestrafeController);

        Debug.DrawLine(playerTrackTarget + firestrafeDirection, playerTrackTarget - firestrafeDirection, Color.green);
        playerTrackTarget += firestrafeOffset;

        for (int i = 0; i < 2; i++)
        {
            if (ownerBrain.ownerEnemyController.weapon[i] != null)
            {
                Vector3 vOffset = Vector3.zero;

                // rotate non-rpg weapons upwards a bit
                if (weaponProjectile[i] != null && weaponProjectile[i].WeaponDBInstance.ammoType != WeaponDatabase.AmmoType.RPG)
                {
                    // The raise is re-rolled every frame between 1 and 1.5 units, so non-RPG guns
                    // jitter vertically above the target.
                    vOffset = Vector3.up * UnityEngine.Random.Range(1f, 1.5f);
                }

                if(i == 0)
                {
                    Debug.DrawLine(playerTrackTarget + vOffset, playerTrackTarget + vOffset + Vector3.up, Color.blue);
                } else
                {
                    Debug.DrawLine(playerTrackTarget + vOffset, playerTrackTarget + vOffset + Vector3.up, Color.cyan);
                }

                // This sets weapon[i].forward, which UpdateFire reads right after to build its
                // target point.
                ownerBrain.ownerEnemyController.weapon[i].LookAt(playerTrackTarget + vOffset);
            }
        }
    }

    private void ForceWeaponFireOff()
    {
        for (int i = 0; i < 2; i++)
        {
            if (ownerBrain.ownerEnemyController.weapon[i] != null)
            {
                if (weaponProjectile[i] != null)
                {
                    weaponProjectile[i].StopFire(true);
                }
            }
        }
    }

    private void UpdateFire()
    {

        // check separately for each weapon since both weapons can fire seperatly - i.e if out of ammo in one weapon the other may still fire
        for (int i = 0; i < 2; i++)
        {
            if (ownerBrain.ownerEnemyController.weapon[i] != null && weaponProjectile[i] != null)
            {

                // Aims at a point 30 units along the barrel's current facing rather than at the
                // player directly, so the shots follow the strafe sweep.
                Vector3 target = ownerBrain.ownerEnemyController.weapon[i].position + ownerBrain.ownerEnemyController.weapon[i].forward * 30;
                weaponProjectile[i].UpdateTargetPosition(target);

                if (weaponProjectile[i].CanFire())
                {
                    // Fires the entire remaining clip in one call.
                    weaponProjectile[i].FireMultiple(target, weaponProjectile[i].GetCurrentClipAmmo());

                    Debug.DrawLine(ownerBrain.ownerEnemyController.weapon[i].position, target, Color.red);
                }
                else
                {
                    Debug.DrawLine(ownerBrain.ownerEnemyController.weapon[i].position, target, Color.yellow);

                    // Runs once per empty clip: it ends firing, starts a reload and picks a new
                    // strafe line along the horizontal direction from the gun to its aim point.
                    if (!weaponProjectile[i].IsReloading() && weaponProjectile[i].GetCurrentClipAmmo() <= 0)
                    {
                        weaponProjectile[i].EnemyFireReallyEnd();
                        weaponProjectile[i].Reload(weaponProjectile[i].GetReloadTime());

                        Vector3 toDir = (target - ownerBrain.ownerEnemyController.weapon[i].position);
                        toDir.y = 0;
                        toDir.Normalize();

                        // Together with the next line this gives a length of 4.5 units pointing
                        // back toward the gun. With a full clip the guns aim 4.5 units nearer the
                        // heli than the target, and they walk outward past it as ammo drains. Both
                        // guns share this line, so a reload of either one resets it.
                        firestrafeDirection = toDir * -3f;
                        firestrafeDirection = firestrafeDirection * 1.5f;
                        firestrafeOffset = -firestrafeDirection;
                        firestrafeController = 0f;
                    }
                }

            }
        }


    }

}
