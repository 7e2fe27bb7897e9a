/*
 * Whether the profile button shows its "new content" badge.
 */
using System;

public static class NotifyIcon_Profile
{
	public static bool GetHasNewContent()
	{
		// Unspent attribute points, as the profile screen's attributes link shows.
		return MonoSingletonAuto<ProfileManager>.Instance.AttributeAny() > 0;
	}
}
