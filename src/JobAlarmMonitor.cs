using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Monitor App jobs alarms in order to trigger game events
/// </summary>
public sealed class JobAlarmMonitor : MonoSingleton<JobAlarmMonitor>
{
    // Delegate for sending over the list of fired jos
    public delegate void FiredAlarmDelegate(List<string> jobIds);

    // Alarm listeners
    private event FiredAlarmDelegate alarmListeners = null;

    // Cached list of for frame grabbing
    private List<string> firedJobAlarms = null;

    /// <summary>
    /// Startup polling at intervals
    /// </summary>
    private void Start()
    {
        InvokeRepeating("PollForFiredJobAlarms", 15f, 2f);
    }

    /// <summary>
    /// Extend MonoSingleton cleanup
    /// </summary>
    public override void OnDestroy()
    {
        // Dereference all listeners
        alarmListeners = null;

        // Parent clean up
        base.OnDestroy();
    }

    /// <summary>
    /// Add an delegate for listening to job alarms fired events
    /// </summary>
    public static void AddAlarmListener(FiredAlarmDelegate del)
    {
        if (del == null)
            return;

        if (MonoSingleton<JobAlarmMonitor>.ValidInstance(true))
        {
            Instance.alarmListeners += del;
        }
    }

    /// <summary>
    /// Remove a delegate listening to job alarms fired events
    /// </summary>
    public static void RemoveAlarmListener(FiredAlarmDelegate del)
    {
        if (del == null)
            return;

        if (MonoSingleton<JobAlarmMonitor>.ValidInstance(true))
        {
            Instance.alarmListeners -= del;
        }
    }
    /// <summary>
    /// Returns the list of jobs that are ready since the last time we collected job data
    /// </summary>
    public static List<string> GetFiredJobAlarms()
    {
        return JobReadyNotificationTask.GetFiredJobAlarms(true);
    }

    /// <summary>
    /// Poll for new job alarms to be fired
    /// </summary>
    private void PollForFiredJobAlarms()
    {
        if (alarmListeners == null)
            return;

        if (!MonoSingletonAuto<ProfileManager>.ValidInstance())
            return;

        if (!MonoSingletonAuto<ProfileManager>.Instance.SafeToRequest())
            return;

        // Get the latest list of fired jobs
        firedJobAlarms = GetFiredJobAlarms();

        if (firedJobAlarms.Count > 0)
        {
            alarmListeners(firedJobAlarms);
        }
    }
}
