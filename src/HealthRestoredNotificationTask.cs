/*
 * Decides whether a "health full" local notification should be scheduled and, if so, when.
 * CanBeScheduled runs a chain of gates, and Schedule then computes the delay from the profile's
 * current health, maximum health and regeneration rate.
 */
using UnityEngine;

public sealed class HealthRestoredNotificationTask : ZALVATIANotificationTask
{
	public HealthRestoredNotificationTask() : base()
	{
	}
	
	public override bool CanBeScheduled()
	{
		if(!base.CanBeScheduled())
		{
			return false;
		}

		// The feature is switched on only when the remote constant equals exactly 1; any other
		// value disables it.
		if(MetaConstsManager.metaConsts.healthFullNotifEnabled != 1)
		{
			return false;
		}

		// No notification is scheduled while a level is running.
		if(MonoSingleton<LevelController>.ValidInstance(false) && LevelController.LevelRunning)
		{
			return false;
		}

		float currentHealth = MonoSingletonAuto<ProfileManager>.Instance.Health();
		float maxHealth = MonoSingletonAuto<ProfileManager>.Instance.AttributeHealthRemapValue();
		// Full or overfull health has nothing left to regenerate, so nothing is scheduled.
		if(currentHealth >= maxHealth)
		{
			return false;
		}

		return true;
	}
	
	public override void Schedule(ZALVATIANotificationManager mgr)
	{
		float currentHealth = MonoSingletonAuto<ProfileManager>.Instance.Health();
		float maxHealth = MonoSingletonAuto<ProfileManager>.Instance.AttributeHealthRemapValue();
		float healthNeeded = maxHealth - currentHealth;

		// Example: max 100, current 40 and 20 per hour give 60 / 20 = 3 hours, which is 10800
		// seconds before the extra seconds are added.
		float hoursUntilBarHealIsFull = healthNeeded / MonoSingletonAuto<ProfileManager>.Instance.HealthPerHour();
		double secondsFromNow = (HoursToSeconds(hoursUntilBarHealIsFull) + MetaConstsManager.metaConsts.healthFullNotifExtraSeconds);

		// Delays shorter than the configured minimum are dropped rather than scheduled.
		if(secondsFromNow >= MetaConstsManager.metaConsts.healthFullNotifMinSeconds)
		{
			// The text keys are passed unlocalised with false, so the platform handler looks them
			// up.
			mgr.ScheduleLocalNotification("HealthRestored", secondsFromNow, "NOTIF_HealthFull_Body", "NOTIF_Default_Action", null, 1, false);
		}
	}
}
