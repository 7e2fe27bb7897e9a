/*
 * A notification received by ZALVATIANotificationManager, queued until it is dispatched to the
 * listeners: its kind, whether it resumed the app, and the payload of the platform.
 */
using System;
using System.Collections.Generic;

public class ZALVATIANotification
{
	public enum Type
	{
		Local,
	}

	public Type type;
	public bool didResumeApp;
	public Dictionary<string, string> userInfo;

	public ZALVATIANotification(Type type, bool didResumeApp, Dictionary<string, string> userInfo)
	{
		this.type = type;
		this.didResumeApp = didResumeApp;
		this.userInfo = userInfo;
	}

	/// <summary>
	/// Only a notification whose payload names its user (the "ID" that scheduling sets) reaches the
	/// listeners.
	/// </summary>
	public bool CanBeDispatched()
	{
		return userInfo != null && userInfo.ContainsKey("ID");
	}
}
