/*
 * Runs coroutines through a wrapper that records when each one finishes. Callers can then ask how
 * many are still running and log their enumerator types. ICoroutineManagerImpl lazily creates a
 * sibling GameObject that carries the CoroutineManager. StartManagedCoroutine wraps an enumerator
 * and starts it on that manager. DoUpdate runs each frame and before every query, moving finished
 * wrappers from the running list to the ended list and adjusting the per-type counts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ICoroutineManagerImpl
{
    private CoroutineManager coroutineManager;
    private GameObject goManagerOwner;

    /// <summary>
    /// Private so that every instance has an owner GameObject to name and parent the proxy after.
    /// </summary>
    private ICoroutineManagerImpl()
    {
    }
    
    public ICoroutineManagerImpl(GameObject go)
    {
        this.goManagerOwner = go;
    }
    
    public int RunningCoroutines()
    {
        return GetCoroutineManager().RunningCoroutines();
    }

    public void TraceRunningCoroutines()
    {
        GetCoroutineManager().TraceRunningCoroutines();
    }

    public CoroutineManager GetCoroutineManager()
    {
        // Unity's null test is also true for a destroyed manager, so a new proxy is built in that
        // case. It is parented to the owner's parent, making it a sibling named after the owner
        // plus "CoroutineProxy".
        if (coroutineManager == null)
        {
            GameObject goManager = new GameObject(goManagerOwner.name + "CoroutineProxy");
            goManager.transform.parent = goManagerOwner.transform.parent;
            coroutineManager = goManager.GetOrAddComponent<CoroutineManager>();
        }

        return coroutineManager;
    }


}



public class CoroutineManager : MonoBehaviour
{
    private class CoroutineWrapper
    {
        public CoroutineWrapper
        (
            IEnumerator     srcEnumerator, 
            int             instance,
            MonoBehaviour   runProxy
        )
        {
            wrappedEnumerator = srcEnumerator;
            wrappedEnumeratorType = srcEnumerator.GetType();
            instanceID = instance;
            // StartCoroutine runs the wrapper up to its first yield before returning. isRunning is
            // therefore already true here, or already false again if the enumerator finished
            // without yielding.
            coroutineShell = runProxy.StartCoroutine(CoroutineManagerWrapper());
        }
       
        public bool Running
        {
            get
            {
                return isRunning;
            }
        }
       
        public Coroutine CoroutineShell
        {
            get
            {
                return coroutineShell;
            }
        }

       
        public override String ToString()
        {
            return wrappedEnumerator.GetType().ToString();
        }
        


         
        IEnumerator CoroutineManagerWrapper()
        {
            isRunning = true;
            // Each yielded value is passed to Unity unchanged, so yield instructions from the
            // wrapped enumerator still take effect; isRunning turns false only after MoveNext
            // returns false.
            while (wrappedEnumerator != null && wrappedEnumerator.MoveNext())
            {
                yield return wrappedEnumerator.Current;
            }
            isRunning = false;
        }
        

        IEnumerator wrappedEnumerator;
        Type wrappedEnumeratorType;
        bool isRunning;
        Coroutine coroutineShell;
        int instanceID;

        public void IncrementCount(Dictionary< Type, int> instanceCounts)
        {
            if (!instanceCounts.ContainsKey(wrappedEnumeratorType))
            {
                instanceCounts[wrappedEnumeratorType] = 0;
            }
            instanceCounts[wrappedEnumeratorType]++;
        }


        public void DecrementCount(Dictionary< Type, int> instanceCounts)
        {
            if (!instanceCounts.ContainsKey(wrappedEnumeratorType))
            {
                // A type with no entry starts at zero, so a decrement before any increment leaves
                // -1.
                instanceCounts[wrappedEnumeratorType] = 0;
            }
            instanceCounts[wrappedEnumeratorType]--;
        }
    }

    private List<CoroutineWrapper> managedRunning = new List<CoroutineWrapper>();
    private List<CoroutineWrapper> managedEnded = new List<CoroutineWrapper>();
    
    private Dictionary<Type, int> instanceIDs = new Dictionary<Type, int>();
    private Dictionary<Type, int> runningInstanceCounts = new Dictionary<Type, int>();
    private Dictionary<Type, int> endedInstanceCounts = new Dictionary<Type, int>();

    private List<CoroutineWrapper> deltaList = new List<CoroutineWrapper>();

    private void Update()
    {
        DoUpdate();
    }
    
    private void DoUpdate()
    {
        deltaList.Clear();
        // managedEnded is cleared on every pass and holds only coroutines found finished in the
        // latest pass, while endedInstanceCounts keeps accumulating.
        managedEnded.Clear();
        // Finished wrappers are gathered in deltaList first because removing from managedRunning
        // while enumerating it would throw.
        foreach (CoroutineWrapper coroutine in managedRunning)
        {
            if (coroutine.Running == false)
            {
                deltaList.Add(coroutine);
            }
        }
        
        foreach (CoroutineWrapper coroutine in deltaList)
        {
            managedRunning.Remove(coroutine);
            managedEnded.Add(coroutine);
            coroutine.IncrementCount(endedInstanceCounts);
            coroutine.DecrementCount(runningInstanceCounts);
        }
    }
    
    public Coroutine StartManagedCoroutine(IEnumerator e)
    {
        Type eType = e.GetType();
        int instanceID = CreateInstanceID(eType);
        CoroutineWrapper managedCoroutine = new CoroutineWrapper(e, instanceID, this);
           
        managedRunning.Add(managedCoroutine);
        managedCoroutine.IncrementCount(runningInstanceCounts);
        
        return managedCoroutine.CoroutineShell;
    }


    private int CreateInstanceID(Type e)
    {
        if (!instanceIDs.ContainsKey(e))
        {
            // Each type's first ID is random and later ones count up from it; the postfix
            // increment returns the current value, so seed 40 yields 40, then 41.
            instanceIDs[e] = ZALVATIA.Rand.RandomInt();
        }
        return instanceIDs[e]++;
    }

    public int RunningCoroutines()
    {
        // force update to be current
        DoUpdate();
        return managedRunning.Count;
    }
    
    private List<String> debugActive = new List<String>();
    public void TraceRunningCoroutines()
    {
        DoUpdate();
        foreach (CoroutineWrapper coroutine in managedRunning)
        {
            Debug.LogError(coroutine.ToString());
        }
    }
}
