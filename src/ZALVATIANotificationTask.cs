/*
 * Base class for notification tasks. It allows scheduling only when the profile manager exists and
 * its login status has reached Ended. Subclasses call it first and add their own gates.
 */
using UnityEngine;

public abstract class ZALVATIANotificationTask : ZALVATIANotificationManager.INotificationTask
{
	protected ZALVATIANotificationTask()
	{
	}

	public virtual void OnTaskAdded(ZALVATIANotificationManager mgr)
	{
	}

	public virtual bool CanBeScheduled()
	{
		if(!MonoSingletonAuto<ProfileManager>.ValidInstance())
		{
			return false;
		}

		if(MonoSingletonAuto<ProfileManager>.Instance.logInStatus != ProfileManager.LogInStatus.Ended)
		{
			return false;
		}

		return true;
	}

	public virtual void Schedule(ZALVATIANotificationManager mgr)
	{
	}

	protected double HoursToSeconds(double hours)
	{
		// For example, 1.5 hours gives 1.5 × 3600 = 5400 seconds.
		return (hours * 60.0 * 60.0);
	}
}
