/*
 * Whether the profile button shows its "new content" badge.
 */
using System;

public static class NotifyIcon_Profile
{
	public static bool GetHasNewContent()
	{
		throw new NotImplementedException();
	}
}
