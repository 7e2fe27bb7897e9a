/*
 * Turns app pauses and error-dialog pauses into level pauses, and applies a requested pause state
 * to time scale, audio, analytics and pauseable scene objects. OnApplicationPause only records
 * flags, and LateUpdate consumes them once per frame by asking LevelController to pause or
 * unpause. UpdatePause then compares the requested doPause with GamePaused and applies any change,
 * so a PauseGame call takes effect in the following LateUpdate. The pauseable list is built when a
 * pause begins, reused for the matching unpause, and emptied on the OnLevelExit event.
 */
using UnityEngine;
using System.Collections.Generic;
using ZALVATIA;
using Fabric;

public sealed class PauseManager : MonoSingletonAuto<PauseManager>
{
    private bool doPause = false;
    public bool GamePaused { get; set; }

    private List<IPauseable> pauseableObjects = new List<IPauseable>();

    private bool appHasPaused = false;
    private bool appHasUnpaused = false;
    private bool pausedFromErrorDialog = false;

    public bool AppHasPaused { get { return appHasPaused; } }


    void Awake()
    {
        RegisterEventListeners();
        appHasPaused = false;
    }

    /// <summary>
    /// Also reached through SendMessage when a server error dialog opens or closes. On pause it
    /// records whether an error dialog is open, and that value decides in LateUpdate whether the
    /// level is resumed on unpause, unless another pause overwrites it first.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnApplicationPause : "+pauseStatus);
        
        if (pauseStatus == true)
        {
            appHasPaused = true;
            pausedFromErrorDialog = ServerErrorHandler.DialogOpen();
        }
        else
        {
            appHasUnpaused = true;
        }
    }

    void LateUpdate()
    {
        // A pause is handled before an unpause, so if both flags are set in one frame the unpause
        // waits a frame. The level is resumed only for a pause that began while an error dialog
        // was open; an OS pause with no dialog leaves it paused.
        if (appHasPaused)
        {
            Debug.Log("Pause LateUpdate() appHasPaused : true, pausedFromErrorDialog : "+pausedFromErrorDialog);
            appHasPaused = false;
            if (!GamePaused && LevelController.IsLevelPlaying())
            {
                LevelController.PauseGame();
            }
        }
        else if (appHasUnpaused)
        {
            Debug.Log("Pause LateUpdate() appHasUnpaused : true, pausedFromErrorDialog : " + pausedFromErrorDialog);
            if (pausedFromErrorDialog)
            {
                if (LevelController.IsLevelExiting() || LevelController.IsLevelPlaying())
                {
                    LevelController.UnpauseGame();
                }
            }
            appHasUnpaused = false;
            pausedFromErrorDialog = false;
        }
        UpdatePause();
    }

    void RegisterEventListeners()
    {
        EventSet.EventDelegate del = delegate (MonoBehaviour obj, System.EventArgs args)
        {
            OnLevelExit();
        };
        EventManager.AddListener("OnLevelExit", del);
    }

    void OnLevelExit()
    {
        ReleasePauseableObjects();
    }

    /// <summary>
    /// FindObjectsOfTypeAll also returns inactive objects, so only those active in the hierarchy
    /// are kept.
    /// </summary>
    void EnumeratePauseableObjects() 
    {
        System.Type myType = typeof (IPauseable);
        pauseableObjects.Clear();

        MonoBehaviour[] pauseables = Resources.FindObjectsOfTypeAll(typeof(MonoBehaviour)) as MonoBehaviour[];

        foreach (MonoBehaviour pauseable in pauseables)
        {
            System.Type resType = pauseable.GetType();
            if (myType.IsAssignableFrom(resType) && pauseable.gameObject.activeInHierarchy)
            {
                pauseableObjects.Add(pauseable as IPauseable);
            }
        }
    }

    void ReleasePauseableObjects()
    {
        pauseableObjects.Clear();
     }

    public static void PauseGame(bool pause)
    {
        Instance.doPause = pause;
    }

    void UpdatePause()
    {
        // Objects are enumerated only when pausing; unpausing notifies the same list, which is
        // empty if the level exited in between.
        if (GamePaused != doPause)
        {
            if (doPause)
            {
                EnumeratePauseableObjects();
            }

            foreach (IPauseable pauseable in pauseableObjects)
            {
                pauseable.OnPause(doPause);
            }

            GamePaused = doPause;
            Time.timeScale = (doPause ? 0.0f : 1.0f);
            PauseAudio(doPause);
            AnalyticsDataManager.Instance.PauseGame(doPause);
        }
    }

    internal void PauseAudio(bool pauseGame)
    {
        if (pauseGame)
        {
            Fabric.EventManager.Instance.PostEvent("Hud/Select");
            Fabric.EventManager.Instance.PostEvent("Group_Sfx", EventAction.PauseSound);
            Fabric.EventManager.Instance.PostEvent("Group_Music", EventAction.PauseSound);
            Fabric.EventManager.Instance.PostEvent("Group_MusicStabs", EventAction.PauseSound);
        }
        else
        {
            Fabric.EventManager.Instance.PostEvent("Group_Sfx", EventAction.UnpauseSound);
            Fabric.EventManager.Instance.PostEvent("Group_Music", EventAction.UnpauseSound);
            Fabric.EventManager.Instance.PostEvent("Group_MusicStabs", EventAction.UnpauseSound);
        }
    }
}
