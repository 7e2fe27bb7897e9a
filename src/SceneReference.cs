/*
 * A SceneGroup that shows its listed scenes as references. For each scene root found by name, it
 * passes every child of the root to ZALVATIA.Hierarchy.TraverseApplyFunctor with a renaming
 * delegate, reparents the root under itself, and activates roots marked DisabledOnLoad. Removal
 * goes through the base UnloadImmediate and also runs from OnWillSaveScene. VerifySceneCanRun
 * reports false when any component under a parented root carries SceneReferenceAttribute with
 * running forbidden.
 */
using UnityEngine;
using System;
using System.Linq;

public sealed class SceneReference : SceneGroup
{   
    public void Start()
    {

    }
    
    public void MakeReference()
    {
        ZALVATIA.Hierarchy.HierarchyDelegate hierarchyDelegate = new ZALVATIA.Hierarchy.HierarchyDelegate((GameObject obj) =>
        {
            Component[] comps = obj.GetComponents<Component>();
            // This is the default suffix. Each component whose type has the attribute overrides
            // it, so the last such component wins: components with " [A]" and then " [B]" turn
            // "Door" into "Door [B]".
            string referenceSuffix = " [REFERENCE]"; 

            foreach (Component comp in comps)
            {
                // A null entry is logged and skipped; the object is still renamed.
                if(comp)
                {
                    object[] attr = BririTecExtensions._GetCustomAttributes<SceneReferenceAttribute>(comp.GetType(), true);
                    SceneReferenceAttribute sceneRefAttr = attr.FirstOrDefault() as SceneReferenceAttribute;

                    if(sceneRefAttr != null)
                    {
                        referenceSuffix =  sceneRefAttr.ReferenceSuffix;
                    }
                }
                else
                {
                    Debug.LogError("OMG component is null : " + obj.name);
                }
            }
            
            obj.name += referenceSuffix;

            return true;
        });

        foreach(string sceneName in sceneList)
        {            
            GameObject sceneRoot = GameObject.Find(sceneName);
            
            if (sceneRoot != null)
            {
                // Only children are passed to the traversal, so the root keeps its scene name and
                // GameObject.Find(sceneName) still locates it.
                foreach (Transform t in sceneRoot.transform)
                {
                    ZALVATIA.Hierarchy.TraverseApplyFunctor(t.gameObject, hierarchyDelegate);
                }

                // Reparenting keeps the root valid under IsValidRootObject and gives it the parent
                // that VerifySceneCanRun requires before inspecting it.
                sceneRoot.transform.parent = transform;

                // The DisabledOnLoad component is removed at once, before the root is activated.
                if (sceneRoot.GetComponent<ZALVATIA.DisabledOnLoad>())
                {
                    GameObject.DestroyImmediate(sceneRoot.GetComponent<ZALVATIA.DisabledOnLoad>());
                    sceneRoot.SetActive(true);
                }
            }  
        }
    }

    public void RemoveReference()
    {
        UnloadImmediate();
    }
     
    public void OnWillSaveScene()
    {      
       RemoveReference();
    }
    
    protected override bool IsValidRootObject(GameObject obj)
    {
        // Top-level objects and direct children of this object both count, so roots reparented by
        // MakeReference remain valid.
        if(obj.transform.parent == null || obj.transform.parent == this.transform)
        {
           return true;
        }

        return false;     
    }

    public bool VerifySceneCanRun()
    {
        bool canRun = true;

       foreach(string sceneName in sceneList)
       {
           GameObject sceneRoot = GameObject.Find(sceneName);

           // Top-level roots are skipped; only roots that already have a parent are inspected.
           if (sceneRoot != null && sceneRoot.transform.parent != null)
           {
               // Passing true includes components on inactive objects.
               Component[] comps = sceneRoot.GetComponentsInChildren<Component>(true);
                              
               foreach(Component comp in comps)
               {                                    
                    object[] attr = BririTecExtensions._GetCustomAttributes<SceneReferenceAttribute>(comp.GetType(), true);
                    SceneReferenceAttribute sceneRefAttr = attr.FirstOrDefault() as SceneReferenceAttribute;
                            
                    if(sceneRefAttr != null && !sceneRefAttr.CanRunInReferenceScene)
                    {                        
                        canRun = false;
                        // The break exits only the component loop; later scenes are still scanned,
                        // but the result stays false.
                        break;
                    }                                      
               }
           }              
       }

       return canRun;
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class SceneReferenceAttribute : Attribute
{
    string referenceSuffix;
    bool canRunInReferenceScene;

    public SceneReferenceAttribute(string refSuffix, bool canRun)
    {
        referenceSuffix = refSuffix;
        canRunInReferenceScene = canRun;
    }

    public string ReferenceSuffix
    {
        get
        {
            // " [CANNOT RUN]" is appended only when running is forbidden and the suffix is
            // non-empty, so (" [UI]", false) yields " [UI] [CANNOT RUN]".
            if (!CanRunInReferenceScene && referenceSuffix != string.Empty)
            {
                return referenceSuffix + " [CANNOT RUN]";
            }
            
            return referenceSuffix;
        }
    }

    public bool CanRunInReferenceScene
    {
        get
        {
            return canRunInReferenceScene;
        }
    }

}
