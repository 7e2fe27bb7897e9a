/*
 * Base classes for singleton controllers that run their coroutines through a per-object coroutine
 * manager, so the number still running can be counted and reported as busy. The two classes match
 * apart from their singleton base and the trace method that the second one lacks.
 */
using UnityEngine;
using System.Collections;

public abstract class ResourceController<T> : MonoSingleton<T>, ICoroutineManager where T : MonoSingleton<T>
{
    ICoroutineManagerImpl myCoroutineManager;

    /// <summary>
    /// Creates the manager that every other member reads; a subclass overriding Awake must call
    /// this before using coroutines or busy checks.
    /// </summary>
    public virtual void Awake()
    {
        myCoroutineManager = new ICoroutineManagerImpl(gameObject);
    }

    public bool ResourceBusy()
    {
        return RunningCoroutines() > 0;
    }

    public int ResourceBusyCount()
    {
        return RunningCoroutines();
    }

    /// <summary>
    /// Hides MonoBehaviour.StartCoroutine for this type so coroutines started here are counted;
    /// ResourceBusy is true while one or more are running.
    /// </summary>
    public Coroutine StartCoroutine(IEnumerator e)
    {
        return GetCoroutineManager().StartManagedCoroutine(e);
    }

    public int RunningCoroutines()
    {
        return myCoroutineManager.RunningCoroutines();
    }

    public void TraceRunningCoroutines()
    {
        myCoroutineManager.TraceRunningCoroutines();
    }

    public CoroutineManager GetCoroutineManager()
    {
        return myCoroutineManager.GetCoroutineManager();
    }
}

public abstract class ResourceControllerAuto<T> : MonoSingletonAuto<T>, ICoroutineManager where T : MonoSingletonAuto<T>
{
    ICoroutineManagerImpl myCoroutineManager;

    public virtual void Awake()
    {
        myCoroutineManager = new ICoroutineManagerImpl(gameObject);
    }

    public bool ResourceBusy()
    {
        return RunningCoroutines() > 0;
    }

    public int ResourceBusyCount()
    {
        return RunningCoroutines();
    }

    public Coroutine StartCoroutine(IEnumerator e)
    {
        return GetCoroutineManager().StartManagedCoroutine(e);
    }

    public int RunningCoroutines()
    {
        return myCoroutineManager.RunningCoroutines();
    }

    public CoroutineManager GetCoroutineManager()
    {
        return myCoroutineManager.GetCoroutineManager();
    }
}
