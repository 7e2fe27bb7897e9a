using UnityEngine;

public sealed class DailyPlayReadyNotificationTask : ZALVATIANotificationTask
{
	public DailyPlayReadyNotificationTask() : base()
	{
	}
	
	public static bool IsAlarmSet()
	{
		System.DateTime dt = GetDateTimeOfAlarm();
		double secondsFromNow = dt.Subtract(System.DateTime.Now).TotalSeconds;
		if(secondsFromNow <= 0.0)
		{
			return false;
		}
		return true;
	}

	public static void SetAlarm(System.TimeSpan timeUntilStart)
	{
		System.DateTime nextLevelStart = System.DateTime.Now.Add(timeUntilStart);
		SetAlarm(nextLevelStart);
	}

	public static void SetAlarm(System.DateTime localTime)
	{
		string key = GetAlarmKey();
		string timeString = localTime.Ticks.ToString();
		PlayerPrefs.SetString(key, timeString);
		PlayerPrefs.Save();
	}
	
	public static void UnSetAlarm()
	{
		PlayerPrefs.DeleteKey(GetAlarmKey());
		PlayerPrefs.Save();
	}

	private static System.DateTime GetDateTimeOfAlarm()
	{
		string key = GetAlarmKey();
		string timeString = PlayerPrefs.GetString(key, "0");
		long ticks = 0;
		long.TryParse(timeString, out ticks);
		System.DateTime dt = new System.DateTime(ticks);
		return dt;
	}

	private static string GetAlarmKey()
	{
		return "DailyPlayAlarm_" + MonoSingletonAuto<ProfileManager>.Instance.GetUID().ToString();
	}
	
	public static bool HasRecentlyFiredAlarm(bool consumeAlarm=true)
	{
		System.DateTime dt = GetDateTimeOfAlarm();
		double daysSinceAlarm = dt.Subtract(System.DateTime.Now).TotalDays;
		bool hasRecentlyFired = (daysSinceAlarm > -1.0 && daysSinceAlarm <= 0.0);

		if(hasRecentlyFired && consumeAlarm)
		{
			DailyPlayReadyNotificationTask.UnSetAlarm();
		}
		return hasRecentlyFired;
	}

	/// <summary>
	/// We activate a MonoBehaviour that allows us to track the daily play alarm and set off a local notification
	/// as soon as it is ready, e.g. when the player is already playing the game and actively monitoring it.
	/// 
	/// Properly speaking, we could use Local Notifications and check on resume but a lot of Operating Systems
	/// have a little error in their local notification system...
	/// </summary>
	public override void OnTaskAdded(ZALVATIANotificationManager mgr)
	{
		if(mgr != null)
		{
			Helper.GetOrAddComponent<DailyPlayAlarmMonitor>(mgr);
		}
	}
	
	public override bool CanBeScheduled()
	{
		if(!base.CanBeScheduled())
		{
			return false;
		}

		return IsAlarmSet();
	}

	public override void Schedule(ZALVATIANotificationManager mgr)
	{
		System.DateTime dt = GetDateTimeOfAlarm();
		double secondsFromNow = dt.Subtract(System.DateTime.Now).TotalSeconds;

		if(secondsFromNow > 0.0)
		{
			ScheduleAlarmNotification(mgr, secondsFromNow);
		}
	}

	private void ScheduleAlarmNotification(ZALVATIANotificationManager mgr, double secondsFromNow)
	{
		string bodyText = TextManager.Msg("NOTIF_DailyPlay_Body");
		string actionText = TextManager.Msg("NOTIF_Default_Action");
		mgr.ScheduleLocalNotification("DailyPlayReady", secondsFromNow, bodyText, actionText, null, 1, true);
	}
}
