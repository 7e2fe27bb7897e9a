/*
 * Holds inspector-assigned skin material lists per weapon type and turns the chosen list into a
 * map keyed by material name prefix. MetaWeaponRoot.ApplyWeaponSkin then matches those keys
 * against mesh names. An unknown type, a null object or a missing component gives an empty map.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class MetaWeaponSkin : MonoBehaviour
{
    public List<Material> materials_Rifle = new List<Material>();

    public List<Material> materials_Auto = new List<Material>();

    public List<Material> materials_Shotgun = new List<Material>();

    public List<Material> materials_Pistol = new List<Material>();
    
    public static IDictionary<string, Material> MaterialMap(GameObject go, string weaponType)
    {
        if (go != null)
        {
            MetaWeaponSkin skin = go.GetComponent<MetaWeaponSkin>();
            if (skin != null)
            {
                return skin.MaterialMap(weaponType);
            }
        }
        return new Dictionary<string, Material>();
    }

    public IDictionary<string, Material> MaterialMap(string weaponType)
    {
        if (weaponType == "Rifle")
        {
            return BuildMaterialMap(materials_Rifle);
        }

        if (weaponType == "Automatic")
        {
            return BuildMaterialMap(materials_Auto);
        }

        if (weaponType == "Shotgun")
        {
            return BuildMaterialMap(materials_Shotgun);
        }

        if (weaponType == "Pistol")
        {
            return BuildMaterialMap(materials_Pistol);
        }
        
        return new Dictionary<string, Material>();
    }

    /// <summary>
    /// Null materials are skipped. The name is cut after its last "/" and keyed by its first two
    /// underscore words: "Rifle_Stock_Red" gives "Rifle_Stock", and a name with no underscore stays
    /// whole. A later material with the same key replaces the earlier one.
    /// </summary>
    private IDictionary<string, Material> BuildMaterialMap(IList<Material> materials)
    {
        var dict = new Dictionary<string, Material>();

        foreach (Material material in materials)
        {
            if (material == null)
            {
                continue;
            }

            string matName = material.name;
            int lastIndexOfSlash = matName.LastIndexOf("/") + 1;

            string tempMatPath = matName.Substring(lastIndexOfSlash, matName.Length - lastIndexOfSlash);

            string[] tempArray = tempMatPath.Split('_');

            string key = tempArray.Length < 2 ? tempArray[0] : tempArray[0] + "_" + tempArray[1];

            dict[key] = material;
        }

        return dict;
    }
}
