/*
 * Sends a log line to the remote log.
 */
using System;
using UnityEngine;

public static class ZALVATIARemoteLog
{
	/// <summary>
	/// No remote log service ships with this build: the line goes to the engine's log.
	/// </summary>
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}
