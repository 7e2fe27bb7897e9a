/*
 * Registers the game's notification tasks with the manager on Start. The manager schedules them in
 * this same order whenever the app is paused.
 */
using UnityEngine;

public class ZALVATIANotificationTasks : MonoBehaviour
{
// Unity delegates 

	private void Start()
	{
		// Runs on Start, after every Awake, so the manager has already set up its platform
		// handler.
		InstallTasks();
	}

// Internals

	void InstallTasks()
	{
		ZALVATIANotificationManager mgr = GetZALVATIANotificationManager();
		if(mgr != null)
		{
			// AddTask calls each task's OnTaskAdded, which lets some tasks attach monitor
			// components to the manager.
			mgr.AddTask(new HealthRestoredNotificationTask());
			mgr.AddTask(new NotPlayedRecentlyNotificationTask());
			mgr.AddTask(new PlotFinishedNotificationTask());
			mgr.AddTask(new JobReadyNotificationTask());
			mgr.AddTask(new DailyPlayReadyNotificationTask());
			mgr.AddTask(new ConstantRewardNotificationTask());
		}
	}

	private ZALVATIANotificationManager GetZALVATIANotificationManager()
	{
		ZALVATIANotificationManager mgr = MonoSingleton<ZALVATIANotificationManager>.Instance;
		if(mgr != null)
		{
			return mgr;
		}

		// When the singleton instance is null, a manager on this same GameObject is used instead.
		// If there is none, no tasks are installed.
		mgr = gameObject.GetComponent<ZALVATIANotificationManager>();
		return mgr;
	}
}
