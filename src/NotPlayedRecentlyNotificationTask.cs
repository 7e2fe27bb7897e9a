/*
 * Schedules up to three "come back" reminders, short, medium and long, when the app is
 * backgrounded. Each tier is gated by its own remote flag. Its delay and text can be overridden by
 * the "ComeBackNotifications" experiment.
 */
using System;
using UnityEngine;

public sealed class NotPlayedRecentlyNotificationTask : ZALVATIANotificationTask
{
	public NotPlayedRecentlyNotificationTask() : base()
	{
	}

	public override bool CanBeScheduled()
	{
		if(!base.CanBeScheduled())
		{
			return false;
		}

		return true;
	}
	
	public override void Schedule(ZALVATIANotificationManager mgr)
	{
		if(MetaConstsManager.metaConsts.comeBackNotifEnabledSmall == 1)
		{
			// This value is in hours despite its name; it is converted to seconds only after any
			// experiment override.
			double secondsFromNow = MetaConstsManager.metaConsts.comeBackNotifHoursSmall;
			string body = "NOTIF_ComeBackShort_Body";
			string action = "NOTIF_Default_Action";
			// Offsets 0, 3 and 6 select the short, medium and long groups within the
			// pipe-separated experiment value.
			GetNotificationDataFromExperiment(0, ref body, ref action, ref secondsFromNow);
			double secondsFromNowFinal = HoursToSeconds(secondsFromNow);
			mgr.ScheduleLocalNotification("NotPlayedRecently-Short", secondsFromNowFinal, body, action, null, 1, false);
		}

		if(MetaConstsManager.metaConsts.comeBackNotifEnabledMedium == 1)
		{
			double secondsFromNow = MetaConstsManager.metaConsts.comeBackNotifHoursMedium;
			string body = "NOTIF_ComeBackMedium_Body";
			string action = "NOTIF_Default_Action";
			GetNotificationDataFromExperiment(3, ref body, ref action, ref secondsFromNow);
			double secondsFromNowFinal = HoursToSeconds(secondsFromNow);
			mgr.ScheduleLocalNotification("NotPlayedRecently-Medium", secondsFromNowFinal, body, action, null, 1, false);
		}

		if(MetaConstsManager.metaConsts.comeBackNotifEnabledLarge == 1)
		{
			double secondsFromNow = MetaConstsManager.metaConsts.comeBackNotifHoursLarge;
			string body = "NOTIF_ComeBackLong_Body";
			string action = "NOTIF_Default_Action";
			GetNotificationDataFromExperiment(6, ref body, ref action, ref secondsFromNow);
			double secondsFromNowFinal = HoursToSeconds(secondsFromNow);
			mgr.ScheduleLocalNotification("NotPlayedRecently-Long", secondsFromNowFinal, body, action, null, 1, false);
		}
	}

	/// <summary>
	/// The experiment value is read as consecutive body|action|hours triples. For example,
	/// "A|B|12|C|D|48" gives the medium tier (index 3) body C, action D and 48 hours. The long tier
	/// (index 6) needs 9 fields, so it keeps its defaults.
	/// </summary>
	private bool GetNotificationDataFromExperiment(int expIndex, ref string body, ref string action, ref double hoursFromNow)
	{
		MetaExperiment exp = MetaExperimentManager.GetExperimentValue("ComeBackNotifications");
		if(exp != null && string.IsNullOrEmpty(exp.Value) == false)
		{
			string[] notifications = exp.Value.Split('|');
			// A group must be complete, with all three fields present, before anything is
			// overridden.
			if(notifications.Length >= expIndex+3)
			{
				// Body and action are replaced as soon as the group exists. The hours are replaced
				// only when they parse to a positive number; otherwise the default hours stay.
				body = notifications[expIndex ];
				action = notifications[expIndex + 1];
				double modifier = 0;
				double.TryParse(notifications[expIndex + 2], out modifier);
				if(modifier > 0)
				{
					hoursFromNow = modifier;
					return true;
				}
			}
		}

		return false;
	}
}
