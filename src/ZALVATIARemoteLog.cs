/*
 * Sends a log line to the remote log.
 */
using System;

public static class ZALVATIARemoteLog
{
	public static void Log(string message)
	{
		throw new NotImplementedException();
	}
}
