/*
 * Refreshes the cartel missions badge of the top strip.
 */
using System;

public static class NotifyIcon_CartelMissions
{
	public static void Update()
	{
		throw new NotImplementedException();
	}
}
