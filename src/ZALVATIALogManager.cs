/*
 * Static entry points for debug, info, warning and error messages, each accepting any object as
 * the message.
 */
using UnityEngine;

public static class ZALVATIALogManager
{
    // Debug
    public static void Debug(object msg)
	{
	}
	
	// Info
	public static void Info(object msg)
	{
	}
	
	// Warning
	public static void Warning(object msg)
	{
	}
	
	// Error
	public static void Error(object msg)
	{
	}
}
