/*
 * Whether the gacha button shows its "new event" badge.
 */
using System;

public static class NotifyIcon_Gacha
{
	public static bool GetHasNewEvent()
	{
		throw new NotImplementedException();
	}
}
