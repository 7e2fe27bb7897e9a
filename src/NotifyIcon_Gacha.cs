/*
 * Whether the gacha button shows its "new event" badge.
 */
using System;

public static class NotifyIcon_Gacha
{
	public static bool GetHasNewEvent()
	{
		// A live event that is announced or running is news for the gacha button.
		return MetaEventManager.eventItem != null && MetaEventManager.GetEventPeriod() != MetaEventManager.EventPeriod.Inactive;
	}
}
