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

	public bool CanBeDispatched()
	{
		throw new NotImplementedException();
	}
}
