/*
 * Refreshes the cartel missions badge of the top strip.
 */
using System;

public static class NotifyIcon_CartelMissions
{
	public static void Update()
	{
		// The top strip of this version holds no cartel missions badge and no cartel mission
		// reaches the client, so there is nothing to refresh.
	}
}
