/*
 * Assembles a weapon from part prefabs under this object and reuses instances cached by prefab
 * name. Each part is parented to a matching locator on another part, and the sibling
 * WeaponProjectile is then pointed at the hand and tip locators. ComposeWeaponAndTransitions
 * records which earlier parts are missing from the new set, so HideInactiveParts can destroy them
 * later. Skins are applied as material copies, and the copies from the previous skin are destroyed
 * each time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MetaWeaponRoot : MonoBehaviour
{
    /// <summary>
    /// Fetched in Awake. The compose methods pass it to BindWeaponLocators, so they need Awake to
    /// have run.
    /// </summary>
    private WeaponProjectile weaponProjectile;
    /// <summary>
    /// Maps a prefab name to its live instance. Instances are reused across compositions until
    /// flushed or removed.
    /// </summary>
    private Dictionary<string, GameObject> weaponPartMap = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> weaponPartTransitionMap = new Dictionary<string, GameObject>();
    private List<GameObject> activeWeaponParts = new List<GameObject>();
    /// <summary>
    /// Parts from the previous composition that the latest one did not include. They stay alive
    /// until HideInactiveParts runs.
    /// </summary>
    private List<GameObject> inactiveWeaponParts = new List<GameObject>();
    private List<Material> activeSkinMaterials = new List<Material>();

    private void Awake()
    {
        weaponProjectile = GetComponent<WeaponProjectile>();
    }

    public void Show(bool state)
    {
        foreach (GameObject current in this.weaponPartMap.Values)
        {
            current.gameObject.SetActive(state);
        }
    }
    
    /// <summary>
    /// Only drops the references, so the existing instances stay in the hierarchy and the next
    /// composition instantiates fresh copies.
    /// </summary>
    public void FlushWeaponPartMap()
    {
    	if(weaponPartMap != null)
		{
			weaponPartMap.Clear();
		}
    }
    
    /// <summary>
    /// Show(false) hides every cached part first, so only the parts listed here end up active.
    /// </summary>
    public void ComposeWeapon(IEnumerable<GameObject> weaponPrefabs)
    {
        List<GameObject> instances = new List<GameObject>();
        Show(false);
        EnumerateWeaponParts(weaponPrefabs, instances);
        AttachWeaponParts(instances);
        ShowWeaponParts(instances);
        BindWeaponLocators(this.weaponProjectile);
    }
    
    /// <summary>
    /// Unlike ComposeWeapon, this does not hide anything first, so outgoing parts stay visible
    /// until HideInactiveParts is called.
    /// </summary>
    public void ComposeWeaponAndTransitions(IEnumerable<GameObject> weaponPrefabs, IEnumerable<GameObject> transitionPrefabs)
    {
        List<GameObject> newInstances = new List<GameObject>();
        List<GameObject> newTransInstances = new List<GameObject>();
        EnumerateWeaponParts(weaponPrefabs, newInstances);
        EnumerateTransitions(transitionPrefabs, newTransInstances);

        this.inactiveWeaponParts.Clear();
        
        foreach (GameObject previous in this.activeWeaponParts)
        {
            // The check compares references, and a reused cached instance is the same object, so
            // it is not marked inactive.
            if (!newInstances.Contains(previous))
            {
                this.inactiveWeaponParts.Add(previous);
            }
        }
        
        AttachWeaponParts(newInstances);
        ShowWeaponParts(newInstances);
        BindWeaponLocators(this.weaponProjectile);
        
        this.activeWeaponParts.Clear();
        this.activeWeaponParts.AddRange(newInstances);
    }

    /// <summary>
    /// Removing each part from the map as well as destroying it makes a later composition
    /// instantiate that prefab again.
    /// </summary>
    public void HideInactiveParts()
    {
        foreach (GameObject current in this.inactiveWeaponParts)
        {
            RemoveFromPartMap(current);
            UnityEngine.Object.Destroy(current);
        }
        
        this.inactiveWeaponParts.Clear();
    }

    private void RemoveFromPartMap(GameObject part)
    {
        // Keys are gathered first because removing entries while enumerating the dictionary would
        // throw.
        List<string> keys = new List<string>();
        foreach (KeyValuePair<string, GameObject> entry in this.weaponPartMap)
        {
            if (entry.Value == part)
            {
                keys.Add(entry.Key);
            }
        }
        foreach (string key in keys)
        {
            this.weaponPartMap.Remove(key);
        }
    }
    
    /// <summary>
    /// For each map key, the part name is the key itself, or its second underscore word when there
    /// are several: "Rifle_Stock" gives "Stock". Every mesh whose shared mesh name contains that
    /// part name has its first material replaced by a copy of the skin material that keeps the old
    /// _MainTex texture.
    /// </summary>
    public void ApplyWeaponSkin(IDictionary<string, Material> materialMap)
    {
        MeshFilter[] componentsInChildren = base.gameObject.GetComponentsInChildren<MeshFilter>(true);
        string propertyName = "_MainTex";
        List<Material> newMaterials = new List<Material>();
        
        foreach (KeyValuePair<string, Material> current in materialMap)
        {
            bool didMatch = false;
            string meshName = string.Empty;
            
            foreach(MeshFilter component in componentsInChildren)
            {
                string[] words = current.Key.Split('_');
                string weaponPartName = string.Empty;
                if(words.Length == 1)
				{
					weaponPartName = words[0];
				}
				else
				{
					weaponPartName = words[1];
				}
				
	            if (component.sharedMesh != null && component.sharedMesh.name != null && 
					(component.sharedMesh.name.Contains(weaponPartName)))
	            {
					MeshRenderer meshRenderer = component.GetComponent<MeshRenderer>();
					didMatch = true;
					meshName = component.sharedMesh.name;
					Material[] materials = meshRenderer.sharedMaterials;
	            	if (materials.Length > 0 && materials[0] != null)
	            	{
	                	Material mainTex = materials[0];
	                	Material material = new Material(current.Value);
	                	material.name = material.name + " COPY";
	                	material.SetTexture(propertyName, mainTex.GetTexture(propertyName));
	                	materials[0] = material;
	                	meshRenderer.materials = materials;
	                	newMaterials.Add(material);
	            	}
				}
			}
        }
        
        // The previous skin copies are destroyed only after the new ones are assigned, and the
        // list then tracks only this call's copies.
        foreach(var material in this.activeSkinMaterials)
        {
        	UnityEngine.Object.Destroy(material);
        }
        this.activeSkinMaterials = newMaterials;
    }

    /// <summary>
    /// A new instance has "(Clone)" removed from its name so that MetaWeaponPart.PartName can parse
    /// it. It is parented to this root at zero position and rotation.
    /// </summary>
    private void EnumerateWeaponParts(IEnumerable<GameObject> prefabs, List<GameObject> instances)
    {
        foreach (GameObject prefab in prefabs)
        {
            GameObject value = null;
            this.weaponPartMap.TryGetValue(prefab.name, out value);
            if (value == null)
            {
                value = (UnityEngine.Object.Instantiate(prefab) as GameObject);
                value.name = value.name.Replace("(Clone)", string.Empty);
                value.transform.parent = base.transform;
                value.transform.localPosition = Vector3.zero;
                value.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                this.weaponPartMap[prefab.name] = value;
            }
            instances.Add(value);
        }
    }

    /// <summary>
    /// Cached separately from the parts, and unlike parts the local position and rotation are not
    /// reset.
    /// </summary>
    private void EnumerateTransitions(IEnumerable<GameObject> prefabs, List<GameObject> instances)
    {
        foreach (GameObject prefab in prefabs)
        {
            GameObject value = null;
            this.weaponPartTransitionMap.TryGetValue(prefab.name, out value);
            if (value == null)
            {
                value = (UnityEngine.Object.Instantiate(prefab) as GameObject);
                value.name = value.name.Replace("(Clone)", string.Empty);
                value.transform.parent = base.transform;
                this.weaponPartTransitionMap[prefab.name] = value;
            }
            instances.Add(value);
        }
    }

    private void AttachWeaponParts(IList<GameObject> instances)
    {
        foreach (GameObject candidate in instances)
        {
            if (candidate != null)
            {
                // Only the same batch of instances is searched. A part with no matching locator
                // stays directly under the root where it was placed.
                Transform parent = MetaWeaponPart.FindParent(candidate, instances);
                if (parent != null)
                {
                    candidate.transform.parent = parent;
                    candidate.transform.localPosition = Vector3.zero;
                    candidate.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                }
            }
        }
    }

    private void ShowWeaponParts(IList<GameObject> instances)
    {
        foreach (GameObject current in instances)
        {
            current.gameObject.SetActive(true);
        }
    }
    
    private void RefreshLocators(string locatorPrefix)
    {
        MetaWeaponPart[] parts = GetComponentsInChildren<MetaWeaponPart>(true);
        foreach (MetaWeaponPart t in parts)
        {
            t.EnumerateLocators(locatorPrefix);
        }
    }

    /// <summary>
    /// The left-hand goal falls back to the right-hand goal, and the female left-hand goal falls
    /// back to the resolved left-hand goal. The tip locator can end up null.
    /// </summary>
    private void BindWeaponLocators(WeaponProjectile weapon)
    {
        Transform rightHandGoal = Helper.FindInChildren<Transform>(base.gameObject, "locator_RightHandGoal");
        Transform rightHandGoal_Male = Helper.FindInChildren<Transform>(base.gameObject, "locator_LeftHandGoal");
        Transform rightHandGoal_Female = Helper.FindInChildren<Transform>(base.gameObject, "locator_LeftHandGoalFemale");
        Transform weaponTip = Helper.FindInChildren<Transform>(base.gameObject, "locator_WeaponTip");
        if (rightHandGoal_Male == null)
            rightHandGoal_Male = rightHandGoal;
        if (rightHandGoal_Female == null)
            rightHandGoal_Female = rightHandGoal_Male;
            
        weapon.leftHandLocator = rightHandGoal_Male;
        weapon.rightHandLocator = rightHandGoal;
        weapon.leftHandLocator_Female = rightHandGoal_Female;
        weapon.weaponTipLocator = weaponTip;
    }
}
