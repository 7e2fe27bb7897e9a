/*
 * Keeps a name-keyed registry of heads-up display objects, each paired with its HUD_ElementBase
 * component, and drives their visibility through that component's Show and Activate calls. Every
 * static member reaches the registry through the instance property, which looks the manager up on
 * demand if Start has not yet run. Start subscribes to level events, builds groups and spawns a 3D
 * camera that begins switched off; the start of a level load builds the in-level groups and level
 * exit hides every element. HideActiveHUDs records what it hides so that a later ShowActiveHUDs
 * restores exactly those elements and then forgets them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class HUDManager : MonoBehaviour
{
	public GameObject hudCameraPrefab;
	
	protected  Dictionary <string, bool> hudGroupState 	= new Dictionary <string, bool>();
	public GameObject hudCamera = null;
	public  bool leftHandOn = false;
	public  bool aimAboveOn = false;
	private  static  HUDManager inst = null;//Singleton

	  static ZALVATIA.Hierarchy.HierarchyDelegate wn;

	/// <summary>
	/// Elements hidden by HideActiveHUDs and waiting for ShowActiveHUDs to restore them; it is
	/// emptied on restore.
	/// </summary>
	private List<HUD_ElementBase> toggleAllList = new List<HUD_ElementBase>();

	public static HUDManager instance
	{
		get
		{
			if(inst!=null)
			{
				return inst;
			}
			else
			{
				// FindObjectsOfTypeAll also returns inactive objects, so the manager is found even
				// when its object is disabled; the first result is cached for later calls.
				HUDManager[] instList = Resources.FindObjectsOfTypeAll<HUDManager>();
				inst = instList.Length > 0 ? instList[0] : null;
				return inst;
			}
		}
	}
	struct HUDElement
	{
		public GameObject 		obj;
		public HUD_ElementBase 	baseComponent;
	}
	
	private Dictionary <string, HUDElement> hudElements = new Dictionary <string, HUDElement>();
	
	public void Start()
	{
		// Assigning here replaces whatever the on-demand lookup may already have cached.
		inst = this;
		RegisterEventListeners();
		CreateHUDGroups();
		Create3DHUDCamera();
		// The camera stays off from creation until Enable3DHUDCamera is called.
		Disable3DHUDCamera();
		if(MonoSingletonAuto<MissionManager>.Instance!=null)
		{
			leftHandOn = MonoSingletonAuto<MissionManager>.Instance.LeftHandOn;
			aimAboveOn = MonoSingletonAuto<MissionManager>.Instance.AimAboveOn;
		}
	}
	
	protected virtual void CreateHUDGroups()
	{
	}
	
	public virtual void CreateHUDGroup(string h)
	{
	}
	
	public GameObject CreateHUDElementFromPrefab( GameObject prefabObject, bool bShow = false, int index = -1, string forceName = "")
	{
		GameObject createdObject = null;
		
		// Pooled prefabs come from the object pool; all others are instantiated disabled and
		// without a parent.
		if(prefabObject.GetComponent<PoolObject>())
		{
			createdObject = SceneManager.ObjectPools.Instantiate(prefabObject, Vector3.zero, Quaternion.identity);
		}
		else
		{
			createdObject = Helper.InstantiateDisabled(prefabObject, null) as GameObject;
		}
		
		if(createdObject != null)
		{
			// For example, prefab "Ammo" instantiates as "Ammo(Clone)"; with index 2 and no
			// forceName it becomes "Ammo2", and that name becomes the registry key.
			if(forceName != string.Empty)
			{
				createdObject.name = forceName;
			}
			else
			{
				string parsedName = createdObject.name;
				if(parsedName.Contains("(Clone)"))
				{
					parsedName = createdObject.name.Replace("(Clone)", string.Empty);
				}
				
				if(index != -1)
				{
					parsedName += index.ToString();
				}
				
				createdObject.name = parsedName;
			}
	
			// When index is -1 and the name is already registered, AddHUDElement returns false,
			// but the created object is still returned here.
			AddHUDElement(createdObject, bShow, index);
		}
		
		return createdObject;
	}
	
	private void Create3DHUDCamera()
	{
		if(hudCameraPrefab)
		{
			GameObject spawnedObject = GameObject.Instantiate(hudCameraPrefab) as GameObject;		
			if(spawnedObject != null)
			{
				hudCamera = spawnedObject;
				// Parenting under the manager keeps the camera in the manager's hierarchy.
				spawnedObject.transform.parent = instance.transform;
				string parsedName = spawnedObject.name;
				if(parsedName.Contains("(Clone)"))
				{
					parsedName = spawnedObject.name.Replace("(Clone)", string.Empty);
				}
				spawnedObject.name = parsedName;
			}
		}
	}
	
	public void Disable3DHUDCamera()
	{
		if(hudCamera)
		{
			hudCamera.gameObject.SetActive(false);
		}
	}
	
	public void Enable3DHUDCamera()
	{
		if(hudCamera)
		{
			hudCamera.gameObject.SetActive(true);
		}
	}
	
	private void RegisterEventListeners()
	{
		ZALVATIA.EventSet.EventDelegate del;
		del = delegate(MonoBehaviour obj, EventArgs args) {
			OnLevelReady();
		};
		
		EventManager.AddListener("OnLevelReady", del);
		
		del = delegate(MonoBehaviour obj, EventArgs args) {
			OnLevelExit();
		};
		
		EventManager.AddListener("OnLevelExit", del);
		
		del = delegate(MonoBehaviour obj, EventArgs args) {
			OnLevelLoadBegin();
		};
		
		EventManager.AddListener("OnLevelLoadBegin", del);
	}
	
	// The level's HUD groups, as PlayTutorial makes them before its level.
	private void OnLevelLoadBegin()
	{
		CreateHUDGroup("InGameCommon");
		CreateHUDGroup("InGameSpecific");
	}
	
	private void OnLevelReady()
	{
	}
	
	private void OnLevelExit()
	{
		DisableAllHUDs();
	}
	
	public static bool AddHUDElement(string HUDName, GameObject HUDObj, bool bShow, int index)
	{
		HUDElement element 		= new HUDElement();
		element.obj 			= HUDObj;
		// The object must carry HUD_ElementBase, because Show is called on it below.
		element.baseComponent 	= HUDObj.GetComponent<HUD_ElementBase>();	
		// Dictionary.Add throws on an existing key, so a repeated name reaching this point raises
		// an exception instead of replacing the entry.
		instance.hudElements.Add(HUDName, element);
		HUDObj.transform.parent = instance.transform;
		element.baseComponent.Show(bShow);
		return true;
	}
	
	public static bool AddHUDElement(GameObject HUDObj, bool bShow = false, int index = -1)
	{
		// Only an index of -1 gets the duplicate-name check; other indices go straight to Add.
		if(index==-1)
		{
			// Dont add the same object twice.
			if(instance.hudElements.ContainsKey(HUDObj.name))
			{
				return false;
			}
		}
		return AddHUDElement(HUDObj.name, HUDObj, bShow, index);
	}
	
	public static void SetHUDElementActive(string HUDName, bool bActive = true)
	{
		if(instance.hudElements.ContainsKey(HUDName)==true)
		{
			GameObject obj = instance.hudElements[HUDName].obj;
			obj.SetActive(bActive);
		}
	}
	
	public static void RemoveHUDElement(string HUDName)
	{
		if(instance.hudElements.ContainsKey(HUDName)==true)
		{
			GameObject obj = instance.hudElements[HUDName].obj;
			// Unity's Destroy takes effect later in the frame, but the entry is removed at once,
			// so lookups fail immediately.
			Destroy(obj);
			instance.hudElements.Remove(HUDName);
		}
	}
	
	public static GameObject GetHUDElementObject(string HUDName)
	{
		if(instance==null || instance.hudElements == null)
		{
			return null;
		}
		
		if(instance.hudElements.ContainsKey(HUDName)==true)
		{
			return instance.hudElements[HUDName].obj;
		}
		return null;
	}
	
	public static T GetHUDElementComponent<T>(string HUDName) where T : Component
	{
		if(instance==null)
		{
			return null;
		}
		
		if(instance.hudElements.ContainsKey(HUDName)==true)
		{
			return instance.hudElements[HUDName].obj.GetComponent<T>();
		}
		return null;
	}
		
	// Grab first available HUD object matching string.		
	public static GameObject GetAvailableHUDElementObject(string HUDName)
	{
		foreach (KeyValuePair<string, HUDElement> e in instance.hudElements) 
		{										
			var obj = e.Value.obj;
			// Returns the first inactive element whose key contains the text, so "Ammo" matches
			// both "Ammo0" and "Ammo1"; the dictionary's enumeration order decides which one is
			// returned.
			if(!obj.activeInHierarchy && e.Key.Contains(HUDName))
			{
				return obj;
			}
        }
		return null;
	}

	private void Empty()
	{
		foreach (KeyValuePair<string, HUDElement> e in hudElements) 
		{
			GameObject obj = e.Value.obj;
			Destroy(obj);
        }	
		
		hudElements.Clear();
	}

	public static void DisableAllHUDs()
	{
		EnableAllHUDs(false);
	}
	
	public static void EnableAllHUDs(bool enable)
	{
		foreach (KeyValuePair<string, HUDElement> e in instance.hudElements) 
		{
			GameObject obj = e.Value.obj;
			HUD_ElementBase baseComponent = e.Value.baseComponent;
			
			// Entries without a base component are skipped entirely, including their active state.
			if(baseComponent)
			{
				if(obj)
				{
					obj.SetActive(enable);
				}
				baseComponent.IsShowing = enable;
			}
		}
		
		// Second pass: every object under the HUD partition except the partition root is shown or
		// hidden as enable says.
		ZALVATIA.Hierarchy.HierarchyDelegate functor = delegate(GameObject obj) 
		{
			if(!ReferenceEquals(SceneManager.GetPartition(PartitionID.HUD), obj))
			{
				HUD_ElementBase baseComponent = obj.GetComponent<HUD_ElementBase>();
				if(baseComponent)
				{
					baseComponent.IsShowing = enable;
				}
				obj.SetActive(enable);
			}
			return true;
		};
		ZALVATIA.Hierarchy.TraverseApplyFunctor(SceneManager.GetPartition(PartitionID.HUD), functor);
	}
	
	public static void Toggle(string HUDName)
	{
		if(instance.hudElements.ContainsKey(HUDName)==true)
		{
			HUDElement element 	 = instance.hudElements[HUDName];
			// The new state is flipped from the component's IsShowing flag, not from the object's
			// active state.
			bool showing = !element.baseComponent.IsShowing;
			element.baseComponent.Show(showing);
			element.baseComponent.Activate(showing);
		}
	}
	
	public static bool isShowing(string HUDName)
	{	
		if(instance.hudElements.ContainsKey(HUDName)==true)
		{
			HUDElement element 	 = instance.hudElements[HUDName];
			
			// Check if parent is active
			if(!element.baseComponent.gameObject.activeInHierarchy)
			{
				return false;
			}
			
			return element.baseComponent.IsShowing;
		}
		return false;
	}
	
	public static void Show(string HUDName, bool bShow = true, bool bForceShow = false)
	{
		if(instance.hudElements.ContainsKey(HUDName)==true)
		{
			HUDElement element 	    = instance.hudElements[HUDName];
			
			bool isShowing 		    = element.baseComponent.IsShowing;
			
			// Nothing happens when the state already matches, unless bForceShow is set. Activate's
			// result gates Show, so a failed activation leaves the element hidden even when bShow
			// is true.
			if(isShowing!=bShow || bForceShow==true)
			{		
				bool activated = element.baseComponent.Activate(bShow);
				element.baseComponent.Show(bShow && activated);
			}
		}
	}
	
	public static void Hide(string HUDName)
	{
		Show(HUDName, false, false);
	}
	
	public void HideActiveHUDs()
	{
		foreach (KeyValuePair<string, HUDElement> e in instance.hudElements) 
		{
			GameObject obj = e.Value.obj;
			HUD_ElementBase baseComponent = e.Value.baseComponent;
			
			// Only elements that are showing, active both themselves and in the hierarchy, and
			// opted into allowAutoToggleHandling are hidden. The Contains check keeps repeated
			// calls from recording an element twice.
			if(baseComponent.IsShowing && obj.activeInHierarchy && obj.activeSelf && baseComponent.allowAutoToggleHandling && !toggleAllList.Contains(baseComponent))
			{
				toggleAllList.Add(baseComponent);
				baseComponent.Show(false);
				baseComponent.Activate(false);
			}
        }	
	}
	
	public void ShowActiveHUDs()
	{
		foreach (HUD_ElementBase baseComponent in toggleAllList) 
		{
			// Elements already shown again by other code are left alone. Clearing the list
			// afterwards makes a second restore call do nothing.
			if(!baseComponent.IsShowing)
			{
				baseComponent.Show(true);
				baseComponent.Activate(true);
			}
		}
		
		toggleAllList.Clear();
	}
}
