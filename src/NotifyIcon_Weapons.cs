/*
 * Whether the weapons button shows its "new content" badge.
 */
using System;

public static class NotifyIcon_Weapons
{
	private static bool hasNewContent = false;

	public static void SetHasNewContent(bool state)
	{
		hasNewContent = state;
	}

	public static bool GetHasNewContent()
	{
		return hasNewContent;
	}
}
