using UnityEngine;
using System.Collections.Generic;

public sealed class JobReadyNotificationTask : ZALVATIANotificationTask
{
	public JobReadyNotificationTask() : base()
	{
	}

	private static List<string> firedJobAlarms = new List<string>(16);

	public static void SetAlarm(string id)
	{
		// Get our current Jobs that are set
		List<string> currentIds = ExtractAlarmIds();
		
		// Add our Alarm if we need to
		if(!currentIds.Contains(id))
		{
			currentIds.Add(id);
			
			// Reserialise
			string newSaveString = ZalleLix.ToJson(currentIds, ZalleLix.JsonLib.FastJson);
			
			// Save
			PlayerPrefs.SetString(GetJobAlarmListKey(), newSaveString);
			PlayerPrefs.Save();
		}
	}
	
	public static void UnSetAlarm(string id)
	{
		RemoveAlarm(id);
		PlayerPrefs.Save();
	}
	
	public static bool IsAlarmSet(string id)
	{
		List<string> currentIds = ExtractAlarmIds();
		return (currentIds.Contains(id));
	}

	public static List<string> GetFiredJobAlarms(bool consumeAlarms=true)
	{
		firedJobAlarms.Clear();

		// Get our current Jobs that are set
        List<string> currentIds = ExtractAlarmIds();

		// We need to often as it's stored in the prefs
		if(MonoSingletonAuto<MissionManager>.ValidInstance())
		{
			double secondsFromNow = 0.0;
			string alarmId = null;

			for(int counter = 0, size = currentIds.Count; counter < size; ++counter)
			{
				alarmId = currentIds[counter];
				MissionData md = MonoSingletonAuto<MissionManager>.Instance.Mission(alarmId);
				if(md != null)
				{
					secondsFromNow = md.TimeTillStart().TotalSeconds;
					if(secondsFromNow <= 0.0)
					{
						firedJobAlarms.Add(alarmId);
					}
				}
			}
		}

		if(consumeAlarms)
		{
			for(int counter = 0, size = firedJobAlarms.Count; counter < size; ++counter)
			{
				UnSetAlarm(firedJobAlarms[counter]);
			}
		}

		return firedJobAlarms;
	}

	private static List<string> ExtractAlarmIds()
	{
		// Get our current Jobs that are set
		string retrieved = PlayerPrefs.GetString(GetJobAlarmListKey(), "[]");
		List<string> currentIds = null;
		try
		{
			currentIds = ZalleLix.ToObject<List<string>>(retrieved, ZalleLix.JsonLib.FastJson);
		}
		catch(System.Exception)
		{
			currentIds = null;
		}
		
		if(currentIds == null)
		{
			currentIds = new List<string>();
		}

		return currentIds;
	}
	
	private static void RemoveAlarm(string id)
	{
		// Get our current Jobs that are set
        List<string> currentIds = ExtractAlarmIds();

		// Remove our Alarm
		currentIds.Remove(id);
		
		// Reserialise
		string newSaveString = ZalleLix.ToJson(currentIds, ZalleLix.JsonLib.FastJson);
		
		// Save
		PlayerPrefs.SetString(GetJobAlarmListKey(), newSaveString);
	}
	
	private static string GetJobAlarmListKey()
	{
		return "JobAlarmList" + MonoSingletonAuto<ProfileManager>.Instance.GetUID().ToString();
	}

	/// <summary>
	/// We activate a MonoBehaviour that allows us to track Jobs and set off a local notification
	/// as soon as theyatr ready, e.g. when the player is already playing the game and actively monitoring it.
	/// 
	/// Properly speaking, we could use Local Notifications and check on resume but a lot of Operating Systems
	/// have a little error in their local notification system...
	/// </summary>
	public override void OnTaskAdded(ZALVATIANotificationManager mgr)
	{
		if(mgr != null)
		{
			Helper.GetOrAddComponent<JobAlarmMonitor>(mgr);
		}
	}

	public override bool CanBeScheduled()
	{
		if(!base.CanBeScheduled())
		{
			return false;
		}

		if(MetaConstsManager.metaConsts.jobReadyNotifEnabled != 1)
		{
			return false;
		}

		if(!MonoSingletonAuto<MissionManager>.ValidInstance())
		{
			return false;
		}

		return true;
	}

	public override void Schedule(ZALVATIANotificationManager mgr)
	{
		// Track the cartel jobs that get scheduled here
		List<string> cartelJobsBeingProcessed = new List<string>(16);

		// Get our current Jobs that are set
		List<string> currentIds = ExtractAlarmIds();

		// Schedule a notification for each Alarm that is still pending
		foreach(string newId in currentIds)
		{
			bool alarmStillRelevant = false; // Apart from the usual expiration test, alarms are also considered irrelevant if the Job still isn't in the system after the ID is retrieved.
			MissionData md = MonoSingletonAuto<MissionManager>.Instance.Mission(newId);
			if(md != null)
			{
				double secondsFromNow = md.TimeTillStart().TotalSeconds;
                
                if(secondsFromNow > 0.0)
				{
                    ScheduleJobNotification(mgr, newId, md.Name(), secondsFromNow);
					alarmStillRelevant = true;
					
					// Check we didn't just schedule a cartel job...
					MissionData.DisplayType type = md.GetDisplayType();
					if(type == MissionData.DisplayType.Cartel)
					{
						if(!cartelJobsBeingProcessed.Contains(newId))
						{
							cartelJobsBeingProcessed.Add(newId);
						}
					}
				}
				else if(md.EndTime().IsInThePast())
				{
					alarmStillRelevant = false;
				}
				else
				{
					// This job hasn't expired but still isn't ready!
					// This means that our Alarm list has been corrupted somehow
					// We could dispatch an error here but i reckon a days grace is fine
					alarmStillRelevant = true;
				}
			}
			
			if(alarmStillRelevant == false)
			{
				UnSetAlarm(newId);
			}
		}

		ScheduleUpcomingCartelJobs(mgr, cartelJobsBeingProcessed);
	}

	private void ScheduleUpcomingCartelJobs(ZALVATIANotificationManager mgr, List<string> cartelJobsAlreadyScheduled)
	{
		// is the feature enabled?
		if(MetaConstsManager.metaConsts.cartelJobNotifEnabled != 1)
		{
			return;
		}

		// Do nothing if the MissionManager is not ready, or is launched but still validating
		if(!MonoSingletonAuto<MissionManager>.ValidInstance())
		{
			return;
		}

		// Skip this if the player is not in a cartel
		if(!MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID.Valid())
		{
			return;
		}

		// Loop through all the Cartel Jobs
		int numJobs = MonoSingletonAuto<MissionManager>.Instance.NumMissions;
		for(int counter = 0; counter < numJobs; ++counter)
		{
			MissionData md = MonoSingletonAuto<MissionManager>.Instance.Mission(counter);
			if(md != null)
			{
				// Make sure we only process cartel jobs
				MissionData.DisplayType type = md.GetDisplayType();
				if(type == MissionData.DisplayType.Cartel)
				{
					// And that we haven't already scheduled a notification for this job
					if(!cartelJobsAlreadyScheduled.Contains(md.UID()))
					{
						double secondsFromNow = md.TimeTillStart().TotalSeconds;
						if(secondsFromNow > 0.0)
						{
							ScheduleJobNotification(mgr, md.UID(), md.Name(), secondsFromNow);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Schedules a local notification for when the job becomes ready.
	/// </summary>
	/// <param name="mgr">Mgr.</param>
	/// <param name="jobId">Job identifier.</param>
	/// <param name="jobName">Job name.</param>
	/// <param name="secondsFromNow">Seconds from now.</param>
	private void ScheduleJobNotification(ZALVATIANotificationManager mgr, string jobId, string jobName, double secondsFromNow)
	{
		string bodyText = TextManager.Msg("NOTIF_JobReady_Body").Replace("<NAME>", jobName);
		string actionText = TextManager.Msg("NOTIF_Default_Action");
		mgr.ScheduleLocalNotification("JobReady-" + jobId, secondsFromNow, bodyText, actionText, null, 1, true);
	}
}
