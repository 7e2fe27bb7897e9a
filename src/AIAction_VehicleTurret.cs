/*
 * Aims and fires a vehicle-mounted turret at the player. PostWeaponAdd finds the mount, gun and
 * muzzle transforms by name, adds a secondary weapon from the enemy card if slot 1 is empty,
 * parents the weapons to the gun with their tips on the muzzle, hides their renderers and hooks
 * their fire events. Each late update eases an aim offset as the clip empties, yaws the mount and
 * pitches the gun toward the target plus that offset, fires whole clips while an idle state plays
 * and swaps muzzles after shots. An emptied clip picks a new sweep target and starts a reload.
 */
using UnityEngine;

public class AIAction_VehicleTurret : AIAction
{
    public string turretMountName = "APC_Turret_Mount";
    public string turretGunName = "APC_Turret_Gun";
    public string turretMuzzleName = "APC_Turret_Gun_Muzzle";
    /// <summary>
    /// When a child with this name is found, firing alternates between the two muzzles.
    /// </summary>
    public string turretMuzzleName2 = string.Empty;

    public bool headShot = true;
    public bool camTrack = true;

    /// <summary>
    /// Bounds of the random sideways sweep distance picked in GetNewAimAccuracy.
    /// </summary>
    public float sweepMin = 0.1f;
    public float sweepMax = 0.5f;

    protected Transform turretMountObj;
    protected Transform turretGunObj;
    protected Transform turretMuzzleObj;
    protected Transform turretMuzzleObj2;
    protected bool useMuzzle2 = false;
    private float switchMuzzleTimer = 0.0f;

    /// <summary>
    /// Point on the player the turret aims at; vAimInnaccuracy is the offset added to it.
    /// </summary>
    Vector3 vFireAtPos = Vector3.zero;
    protected Vector3 vCurrentAim = Vector3.zero;

    public float aimInterpRate = 0.1f;
    protected float normalisedSweep;

    protected float aimPitchNorm;
    protected float aimDirNorm;

    /// <summary>
    /// -1 mounts both weapons on the gun; 0 or 1 mounts only that slot and also picks which clip
    /// drives the aim sweep.
    /// </summary>
    public int assignWeaponIndex = -1;
    protected GameObject[] gunParents = new GameObject[2];
    protected WeaponProjectile[] weaponProjectile = new WeaponProjectile[2];
    /// <summary>
    /// Gates both picking and easing the sweep: cleared when a new target is picked, set again when
    /// a weapon fires, so the aim holds still between an emptied clip and the next shot.
    /// </summary>
    protected bool okToReAim = true;
    protected Vector3 vAimInnaccuracy = Vector3.zero;
    protected Vector3 vAimInnaccuracyTarget = Vector3.zero;
    protected Vector3 vAimInnaccuracyStart = Vector3.zero;
    /// <summary>
    /// Flips sign on each new target so successive sweeps go to opposite sides.
    /// </summary>
    protected float sweepDir = 1.0f;

    public float aimRatePitch = 3.0f;
    public float aimRateDir = 3.0f;

    public override void InitialiseAction()
    {
        base.InitialiseAction();
    }

    private void CheckForSecondWeapon()
    {
        // A weapon already in slot 1 is kept; otherwise one is built from the card's
        // secondaryWeaponID, and an ID of 0 adds nothing.
        if (ownerBrain.ownerEnemyController.weapon != null && ownerBrain.ownerEnemyController.weapon.Length > 1 && ownerBrain.ownerEnemyController.weapon[1] != null)
            return;

        WeaponDatabase.WeaponInstance weaponInstance = null;
        int WeaponID = ownerBrain.enemyCard.secondaryWeaponID;
        if (WeaponID != 0)
        {

            weaponInstance = WeaponDatabase.CreateWeaponInstance(WeaponID);
            int WeaponIndex = weaponInstance.externalID;
            GameObject c = MonoSingletonAuto<WeaponManager>.Instance.CreateWeapon(weaponInstance, Weapon.OwnerType.Enemy, ownerBrain.ownerChar.GetCharacterTypeMask());
            if (c != null)
            {
                ownerBrain.ownerEnemyController.SetWeapon2(c.transform);
            }
        }
    }

    public override void PostWeaponAdd()
    {
        InitialiseTurret();
        CheckForSecondWeapon();
        // Slot 0 gets DPSMin and slot 1 DPSMax.
        float[] WeaponDPS = new float[] { ownerBrain.enemyCard.DPSMin, ownerBrain.enemyCard.DPSMax };

        // Both slots parent to the same gun transform.
        gunParents[0] = turretGunObj.gameObject;
        gunParents[1] = turretGunObj.gameObject;
        weaponProjectile[0] = null;
        weaponProjectile[1] = null;
        for (int i = 0; i < 2; i++)
        {
            // DPS is set before the assignWeaponIndex check, so an unassigned weapon still gets
            // its damage but is not moved onto the gun.
            if (ownerBrain.ownerEnemyController.weapon[i] != null && gunParents[i] != null)
            {
                EnemyManager.SetWeaponDPS(ownerBrain.ownerEnemyController.weapon[i].gameObject, WeaponDPS[i], ownerBrain.enemyCard.damageWeaponString);
                if (assignWeaponIndex != -1 && assignWeaponIndex != i)
                {
                    continue;
                }

                ownerBrain.ownerEnemyController.weapon[i].parent = gunParents[i].transform;
                Vector3 mLocalOffset = Vector3.zero;
                ownerBrain.ownerEnemyController.weapon[i].transform.localRotation = Quaternion.identity;
                weaponProjectile[i] = ownerBrain.ownerEnemyController.weaponProjectile[i];
                if (turretMuzzleObj != null && weaponProjectile[i] != null)
                {
                    // Shifts the weapon so its tip locator lands on the muzzle, e.g. a muzzle at
                    // (0,0,2) and a tip at (0,0,0.5) give a weapon position of (0,0,1.5).
                    mLocalOffset = turretMuzzleObj.localPosition - weaponProjectile[i].weaponTipLocator.localPosition;
                }
                ownerBrain.ownerEnemyController.weapon[i].transform.localPosition = mLocalOffset;

                if (weaponProjectile[i] != null)
                {
                    // Renderers under the weapon are switched off; the weapon still fires from its
                    // place on the gun.
                    Renderer[] flares = weaponProjectile[i].gameObject.GetComponentsInChildren<Renderer>();
                    foreach (Renderer c in flares)
                    {
                        c.enabled = false;
                    }
                }
            }
        }

        // The starting offset is a random point within a unit circle on the ground plane.
        vAimInnaccuracy = Random.insideUnitSphere;
        vAimInnaccuracy.y = 0.0f;

        RegisterWeaponFireCallbacks();
    }

    private void InitialiseTurret()
    {
        // Transforms are found by name under the vehicle; turretGunName must match a child,
        // because its forward seeds vCurrentAim and it is the weapons' parent.
        turretMountObj = Helper.FindInChildren(ownerBrain.transform, turretMountName);
        turretGunObj = Helper.FindInChildren(ownerBrain.transform, turretGunName);
        turretMuzzleObj = Helper.FindInChildren(ownerBrain.transform, turretMuzzleName);
        turretMuzzleObj2 = Helper.FindInChildren(ownerBrain.transform, turretMuzzleName2);
        vCurrentAim = turretGunObj.transform.forward;
        if (turretMountObj != null)
        {
            turretMountObj.gameObject.SetActive(true);
        }
    }

    public override void LateInit()
    {
        // The target point is read once here and again on every fire event.
        GetFireAtPosition();
    }

    private void GetFireAtPosition()
    {
        // headShot aims at the player's target point, otherwise at the player's base point.
        if (headShot)
        {
            vFireAtPos = AIBrainManager.vPlayerPos_Target;
        }
        else
        {
            vFireAtPos = AIBrainManager.vPlayerPos_Base;
        }
    }

    protected override int EvaluateWeight()
    {
        if (ownerBrain.ownerChar.IsDead())
        {
            return 0;
        }

        return 99999;
    }


    public override void LateUpdateFromBrain()
    {
        if (ownerBrain.ownerChar.IsDead())
        {
            return;
        }

        UpdateAiming();
        UpdateAimAt();

        bool AreWePlayerSolo = false;

        if (AreWePlayerSolo == false)
        {
            // Firing happens only while the vehicle is idle; during entry and exit the turret
            // still aims.
            if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == AIAction_Vehicle.animState_Idle_L_Anim ||
                ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == AIAction_Vehicle.animState_Idle_R_Anim)
            {
                UpdateFire();
            }
        }
        else
        {
            StopFire();
        }

        // With camTrack set, TrackWorld follows the mount's position only while an entry animation
        // plays.
        if (camTrack)
        {
            if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == AIAction_Vehicle.animState_Enter_L_Anim ||
                ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == AIAction_Vehicle.animState_Enter_R_Anim)
            {
                UpdateTracking();
            }
        }

        SwitchMuzzle();
    }

    /// <summary>
    /// Acts once, when switchMuzzleTimer crosses zero 0.1 seconds after a shot from a two-muzzle
    /// turret. useMuzzle2 toggles per loaded slot, so a single loaded weapon alternates muzzles on
    /// each switch, while with both loaded the toggles cancel: weapon 0 stays on the second muzzle
    /// and weapon 1 on the first.
    /// </summary>
    private void SwitchMuzzle()
    {
        if (switchMuzzleTimer > 0.0f)
        {
            switchMuzzleTimer -= Time.deltaTime;

            if (switchMuzzleTimer <= 0.0f)
            {
                if (turretMuzzleObj != null)
                {
                    if (turretMuzzleObj2 != null)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            if (weaponProjectile[i] != null)
                            {
                                useMuzzle2 = !useMuzzle2;
                                Vector3 mLocalOffset = turretMuzzleObj.localPosition;

                                if (turretMuzzleObj2 != null && useMuzzle2)
                                {
                                    mLocalOffset = turretMuzzleObj2.localPosition;
                                }

                                mLocalOffset -= weaponProjectile[i].weaponTipLocator.localPosition;

                                ownerBrain.ownerEnemyController.weapon[i].transform.localPosition = mLocalOffset;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fire-event handler: arms the muzzle switch when a second muzzle exists and re-reads the
    /// target so the aim follows the player between shots.
    /// </summary>
    protected void WeaponFiredCallback_Brain(int numberShotsFired)
    {
        if (turretMuzzleObj != null)
        {
            if (turretMuzzleObj2 != null)
            {
                switchMuzzleTimer = 0.1f;
            }
        }
        GetFireAtPosition();
    }


    /// <summary>
    /// Both slots' fire events feed the same handler.
    /// </summary>
    protected virtual void RegisterWeaponFireCallbacks()
    {
        if (ownerBrain.ownerChar.weaponProjectile[0])
        {
            ownerBrain.ownerChar.weaponProjectile[0].onFireEvent += WeaponFiredCallback_Brain;
        }

        if (ownerBrain.ownerChar.weaponProjectile[1])
        {
            ownerBrain.ownerChar.weaponProjectile[1].onFireEvent += WeaponFiredCallback_Brain;
        }
    }

    public override bool ActionProcessHit(HitInfo hitInfo)
    {
        // After the brain reports death, any hit sets the exit trigger; false is returned in every
        // case.
        if (ownerBrain.isDead())
        {
            ownerBrain.ownerAnim.SetTrigger(AIAction_Vehicle.animID_TriggerExit);
        }
        return false;
    }

    /// <summary>
    /// Picks the next sweep target. The old target becomes the start, so each sweep begins where
    /// the last ended. The flattened target-to-vehicle direction with x and z swapped, times a
    /// random sweepMin..sweepMax distance and the alternating sweepDir, plus a random unit-sphere
    /// jitter, gives the new target; a vehicle straight along +x from the target sweeps along z.
    /// </summary>
    void GetNewAimAccuracy()
    {
        if (!okToReAim)
            return;

        okToReAim = false;
        vAimInnaccuracyStart = vAimInnaccuracyTarget;
        vAimInnaccuracy = vAimInnaccuracyTarget;
        normalisedSweep = 0.0f;
        vAimInnaccuracyTarget = Vector3.zero;
        Vector3 sweep = (ownerBrain.transform.position - vFireAtPos).normalized;
        float f = sweep.x;
        sweep.x = sweep.z;
        sweep.z = f;
        vAimInnaccuracyTarget += sweep * sweepDir * Random.Range(sweepMin, sweepMax);
        vAimInnaccuracyTarget.y = 0.0f;
        vAimInnaccuracyTarget += Random.insideUnitSphere;
        Debug.DrawLine(vFireAtPos - sweep * 3.0f, vFireAtPos + sweep * 3.0f, Color.magenta);

        sweepDir = -sweepDir;
        aimPitchNorm = 0.0f;
        aimDirNorm = 0.0f;
    }
    void UpdateAiming()
    {
        if (!okToReAim)
            return;


        bool fire = true;
        int weaponIndex = 0;

        if (assignWeaponIndex != -1)
        {
            weaponIndex = assignWeaponIndex;
        }
        if (weaponProjectile[weaponIndex] == null)
            return;
        // How empty the clip is, e.g. 30 of 40 rounds left gives 0.25 and an empty clip gives 1.
        float targetNorm = 1.0f - (float)weaponProjectile[weaponIndex].GetCurrentClipAmmo() / weaponProjectile[weaponIndex].GetClipCapacity(false, true);

        fire = targetNorm >= 1.0f;

        // Each update moves the sweep 20% of the way toward that target, so the aim drifts from
        // start to target as the clip empties.
        normalisedSweep = Mathf.Lerp(normalisedSweep, targetNorm, 0.2f);

        aimPitchNorm = aimDirNorm = normalisedSweep;

        aimPitchNorm = Mathf.Clamp(aimPitchNorm, 0.0f, 1.0f);
        aimDirNorm = Mathf.Clamp(aimDirNorm, 0.0f, 1.0f);

        // Horizontal and vertical offsets are eased separately through EaseNormalised with factor
        // 2.
        vAimInnaccuracy = Vector3.Lerp(vAimInnaccuracyStart, vAimInnaccuracyTarget, AIBrain.EaseNormalised(aimDirNorm, 2.0f));
        vAimInnaccuracy.y = Mathf.Lerp(vAimInnaccuracyStart.y, vAimInnaccuracyTarget.y, AIBrain.EaseNormalised(aimPitchNorm, 2.0f));
    }

    /// <summary>
    /// Two-stage aim: the mount yaws toward the target at its own height, then the gun looks at a
    /// point along the mount's forward at the target's distance, set to the target's height, so the
    /// gun adds only the pitch.
    /// </summary>
    void UpdateAimAt()
    {
        if (turretMountObj != null)
        {
            Vector3 mTargetPos = vFireAtPos + vAimInnaccuracy;

            mTargetPos.y = turretMountObj.position.y;

            turretMountObj.LookAt(mTargetPos);
            Debug.DrawLine(turretMountObj.transform.position, mTargetPos, Color.red);
            Debug.DrawLine(turretMountObj.transform.position, turretMountObj.transform.position + turretMountObj.transform.forward * 10.0f, Color.yellow);
        }

        if (turretGunObj != null && turretMountObj != null)
        {
            Vector3 mTempPos = turretMountObj.transform.forward;

            float magnitude = (turretGunObj.transform.position - (vFireAtPos + vAimInnaccuracy)).magnitude;


            mTempPos *= magnitude;
            mTempPos += turretGunObj.position;

            mTempPos.y = vFireAtPos.y + vAimInnaccuracy.y;

            turretGunObj.LookAt(mTempPos);
            Debug.DrawLine(turretGunObj.transform.position + Vector3.up * 0.05f, mTempPos + Vector3.up * 0.05f, Color.blue);
            Debug.DrawLine(turretGunObj.transform.position, turretGunObj.transform.position + turretGunObj.transform.forward * 10.0f, Color.cyan);
        }
    }

    void StopFire()
    {
        for (int i = 0; i < 2; i++)
        {
            if (ownerBrain.ownerEnemyController.weapon[i] != null && weaponProjectile[i] != null)
            {
                weaponProjectile[i].StopFire(true);
            }
        }
    }

    void UpdateFire()
    {
        for (int i = 0; i < 2; i++)
        {
            if (ownerBrain.ownerEnemyController.weapon[i] != null && weaponProjectile[i] != null)
            {
                // Each weapon aims at a point 30 units along its own forward, so shots follow the
                // turret's facing, not the player directly.
                Vector3 mTargetPos = ownerBrain.ownerEnemyController.weapon[i].position + (ownerBrain.ownerEnemyController.weapon[i].forward * 30.0f);

                weaponProjectile[i].UpdateTargetPosition(mTargetPos);

                if (weaponProjectile[i].CanFire())
                {
                    // The whole remaining clip is passed to one FireMultiple call.
                    weaponProjectile[i].FireMultiple(mTargetPos, weaponProjectile[i].GetCurrentClipAmmo());
                    Debug.DrawLine(ownerBrain.ownerEnemyController.weapon[i].position, mTargetPos, Color.red);
                    okToReAim = true;
                }
                else
                {
                    Debug.DrawLine(ownerBrain.ownerEnemyController.weapon[i].position, mTargetPos, Color.yellow);
                    // An empty weapon that is not reloading triggers a new sweep target and a
                    // reload over its own reload time.
                    if (weaponProjectile[i].IsReloading() == false &&
                        weaponProjectile[i].GetCurrentClipAmmo() <= 0)
                    {
                        GetNewAimAccuracy();
                        weaponProjectile[i].Reload(weaponProjectile[i].GetReloadTime());
                    }
                }
            }
        }
    }

    void UpdateTracking()
    {
        if (turretMountObj != null)
        {
            ownerBrain.TrackWorld(0.75f, turretMountObj.transform.position);
        }
    }

    /// <summary>
    /// Animation events are ignored by this action.
    /// </summary>
    public override void OnAnimEvent_AIBrainHandler(int i)
    {

    }


    public override string ActionStatus()
    {
        return base.ActionStatus();
    }

    public override string ActionName()
    {
        return "AIAction_VehicleTurret";
    }

    public override string ActionTokenName()
    {
        return "vehicleturret";
    }
}
