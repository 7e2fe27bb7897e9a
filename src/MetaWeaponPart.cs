/*
 * Gives each weapon part a map of its locator child transforms keyed by name, so that assembled
 * parts can find where to attach. A part's key comes from its GameObject name, and another part's
 * locator with that key becomes its parent. Awake first calls Awake on every PrefabLink child,
 * including inactive ones, before the locators are gathered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MetaWeaponPart : MonoBehaviour
{
    private Dictionary<string, Transform> locatorMap = new Dictionary<string, Transform>();
    private string partName = string.Empty;

    private void Awake()
    {
        ZALVATIA.PrefabLink[] links = GetComponentsInChildren<ZALVATIA.PrefabLink>(true);
        foreach (var link in links)
        {
            link.Awake();
        }

        EnumerateLocators("locator");
    }

    /// <summary>
    /// A child named like "locator_Barrel", whose first underscore word contains the prefix, is
    /// stored under its second word, here "Barrel". A later match with the same key overwrites the
    /// earlier one.
    /// </summary>
    public void EnumerateLocators(string locatorPrefix)
    {
        Transform[] allTrs = GetComponentsInChildren<Transform>(true);
        foreach (Transform t in allTrs)
        {
            string[] words = t.name.Split('_');
            if (words.Length > 1 && words[0].Contains(locatorPrefix))
            {
                locatorMap[words[1]] = t;
            }
        }
    }

    private Transform FindLocator(GameObject part)
    {
        var weaponPart = part.GetComponent<MetaWeaponPart>();
        if (weaponPart == null)
        {
            return null;
        }
        
        string name = weaponPart.PartName();
        if (!this.locatorMap.ContainsKey(name))
        {
            return null;
        }
        
        return this.locatorMap[name];
    }

    /// <summary>
    /// The result is cached on first use. It is the last underscore word of the object name, or the
    /// word before it when the last word is an integer: "Rifle_Barrel_02" gives "Barrel".
    /// </summary>
    private string PartName()
    {
        if (partName == string.Empty)
        {
	        string[] array = gameObject.name.Split('_');
	        string raw = array[array.Length - 1];
	        int num;
	        if (int.TryParse(raw, out num))
	        {
	            raw = array[array.Length - 2];
	        }
	        partName = raw;
        }
        
        return partName;
    }

    /// <summary>
    /// Returns the first locator, in list order, that another instance holds under the child's part
    /// name.
    /// </summary>
    public static Transform FindParent(GameObject child, IList<GameObject> instances)
    {
        foreach (GameObject childCandidate in instances)
        {
            if (child != childCandidate)
            {
                var part = childCandidate.GetComponent<MetaWeaponPart>();
                if (part != null)
                {
                    Transform locator = part.FindLocator(child);
                    if (locator != null)
                    {
                        return locator;
                    }
                }
            }
        }

        return null;
    }

    public static Transform FindPart(string findName, List<GameObject> instances)
    {
        foreach (GameObject candidate in instances)
        {
            var part = candidate.GetComponent<MetaWeaponPart>();
            if (part != null && part.PartName() == findName)
            {
                return candidate.transform;
            }
        }
        
        return null;
    }
}
