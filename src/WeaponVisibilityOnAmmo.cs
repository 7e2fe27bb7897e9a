/*
 * Shows or hides a list of objects depending on whether the WeaponProjectile on the same object
 * has ammo in its clip; the weapon's ammoVisible flag forces a visible frame.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class WeaponVisibilityOnAmmo : MonoBehaviour
{
    public WeaponProjectile weaponOwner;
    public List<GameObject> objectList;
    private bool previousVisibility;
    private bool visibilityApplied;

    private void Start()
    {
        weaponOwner = GetComponent<WeaponProjectile>();
    }

    private void Update()
    {
        if (objectList == null || objectList.Count == 0 || weaponOwner == null)
        {
            return;
        }

        bool isVisible = (weaponOwner.GetCurrentClipAmmo() > 0);
        if (weaponOwner.ammoVisible == true)
        {
            // ammoVisible is a one-shot request: it forces visibility this frame and is then
            // cleared, so later frames fall back to the clip count.
            isVisible |= weaponOwner.ammoVisible;
            weaponOwner.ammoVisible = false;
        }

        // SetActive runs on the first eligible frame and after that only when visibility changes.
        if (!visibilityApplied || previousVisibility != isVisible)
        {
            foreach (GameObject obj in objectList)
            {
                obj.SetActive(isVisible);
            }
            previousVisibility = isVisible;
            visibilityApplied = true;
        }
    }
}
