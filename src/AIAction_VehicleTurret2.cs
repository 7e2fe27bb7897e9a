/*
 * Reuses the turret behaviour for a single missile pod, swapping in the mount, pod and muzzle
 * names at initialisation and clearing the second muzzle name.
 */
using UnityEngine;

public class AIAction_VehicleTurret2 : AIAction_VehicleTurret
{
    public override void InitialiseAction()
    {
        base.InitialiseAction();

        turretMountName = "VEH_APC_MissileMountSingle";
        turretGunName = "VEH_APC_MissilePodSingle";
        turretMuzzleName = "APC_MissilePods_Muzzle";
        turretMuzzleName2 = string.Empty;
    }

    public override string ActionName()
    {
        return "AIAction_VehicleTurret2";
    }

    public override string ActionTokenName()
    {
        return "vehicleturret2";
    }

    public override string ActionStatus()
    {
        return base.ActionStatus();
    }
}
