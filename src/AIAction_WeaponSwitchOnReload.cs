/*
 * Gives an enemy a second weapon and swaps between the two when the active one's clip runs out.
 * PostWeaponAdd builds the secondary from the enemy card, places it under the primary's parent,
 * disables it and hooks both weapons' fire events. On each shot the handler works out the ammo
 * left; at zero it sets a forced fire delay, disables the weapon that emptied and enables the
 * other. The secondary's renderers are hidden on the sixth weight evaluation.
 */
using UnityEngine;

public class AIAction_WeaponSwitchOnReload : AIAction
{
    /// <summary>
    /// Last computed ammo per slot, used only in the status string.
    /// </summary>
    int[] weaponAmmo = new int[2];
    int activeWeaponIndex = 0;
    bool bHideSecondaryWeapon = false;
    /// <summary>
    /// Decremented on every EvaluateWeight; the hide runs on the call where it reads 0, the sixth,
    /// and not again.
    /// </summary>
    int hideSecondaryCounter = 5;

    public override void InitialiseAction()
    {
        base.InitialiseAction();
    }

    protected override int EvaluateWeight()
    {
        if (hideSecondaryCounter == 0)
        {
            HideSecondaryWeapon();
        }
        hideSecondaryCounter--;
        return 999;
    }

    public override void BrainAwakeUpdate()
    {
    }

    public override void PostWeaponAdd()
    {
        CheckForSecondWeapon();
        RegisterWeaponFireCallbacks();
    }

    void HideSecondaryWeapon()
    {
        int WeaponID = ownerBrain.enemyCard.secondaryWeaponID;
        if (WeaponID != 0 && ownerBrain.ownerEnemyController.weapon[1] != null)
        {

            Renderer[] flares = ownerBrain.ownerEnemyController.weapon[1].GetComponentsInChildren<Renderer>(true);
            foreach (Renderer c in flares)
            {
                c.enabled = false;
            }
        }
    }
    private void CheckForSecondWeapon()
    {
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

                // The secondary starts disabled, so the primary is the first to fire.
                ownerBrain.ownerEnemyController.weaponProjectile[1].forceDisabled = true;
                // The secondary always gets DPSMax.
                EnemyManager.SetWeaponDPS(c, ownerBrain.enemyCard.DPSMax, ownerBrain.enemyCard.damageWeaponString);

                //move weapon2 into the same position as weapon1 but hide it
                c.transform.parent = ownerBrain.ownerEnemyController.weapon[0].parent;
                c.transform.localRotation = Quaternion.identity;
                c.transform.localPosition = Vector3.zero;
                bHideSecondaryWeapon = true;
            }
        }
    }

    protected void WeaponFiredCallbackPrimary_Brain(int numberShotsFired)
    {
        WeaponFiredCallback_Brain(numberShotsFired, 0);
    }
    protected void WeaponFiredCallbackSecondary_Brain(int numberShotsFired)
    {
        WeaponFiredCallback_Brain(numberShotsFired, 1);
    }

    protected void WeaponFiredCallback_Brain(int numberShotsFired, int Index)
    {
        // Ammo after the shot is the clip count minus the shots just fired, e.g. 3 left and 3
        // fired gives 0 and a swap; only exactly 0 swaps.
        int Currentammo = ownerBrain.ownerEnemyController.weaponProjectile[Index].GetCurrentClipAmmo() - numberShotsFired;
        weaponAmmo[Index] = Currentammo;

        if (Currentammo == 0)
        {
            ownerBrain.ownerEnemyController.SetForcedFireDelay(0, 1.0f);
            // activeWeaponIndex flips no matter which slot emptied, while the slot that emptied is
            // the one disabled.
            switch (activeWeaponIndex)
            {
                case 0:
                    activeWeaponIndex = 1;
                    break;
                case 1:
                    activeWeaponIndex = 0;
                    break;
            }
            ownerBrain.ownerEnemyController.weaponProjectile[Index].forceDisabled = true;
            ownerBrain.ownerEnemyController.weaponProjectile[activeWeaponIndex].forceDisabled = false;
        }
    }

    /// <summary>
    /// Primary and secondary get separate handlers so each reports its own slot index.
    /// </summary>
    protected virtual void RegisterWeaponFireCallbacks()
    {
        if (ownerBrain.ownerChar.weaponProjectile[0])
        {
            ownerBrain.ownerChar.weaponProjectile[0].onFireEvent += WeaponFiredCallbackPrimary_Brain;
        }

        if (ownerBrain.ownerChar.weaponProjectile[1])
        {
            ownerBrain.ownerChar.weaponProjectile[1].onFireEvent += WeaponFiredCallbackSecondary_Brain;
        }
    }

    public override string ActionStatus()
    {
        string Status = base.ActionStatus() + " activeWeaponIndex " + activeWeaponIndex + " [" + weaponAmmo[0] + "," + weaponAmmo[1] + "]";

        return Status;
    }

    public override string ActionName()
    {
        return "AIAction_WeaponSwitchOnReload";
    }

    public override string ActionTokenName()
    {
        return "weaponswitchonreload";
    }
}
