// Stand-in for the GameThrive (later OneSignal) push-notification SDK: keeps the ids, the handler and the
// tags it is given; no notification is ever received.
using System.Collections.Generic;

public static class GameThrive
{
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	public static string appId;

	public static string googleProjectNumber;

	public static NotificationReceived notificationDelegate;

	public static readonly Dictionary<string, string> tags = new Dictionary<string, string>();

	public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
	{
		GameThrive.appId = appId;
		GameThrive.googleProjectNumber = googleProjectNumber;
		notificationDelegate = inNotificationDelegate;
	}

	public static void SendTag(string key, string value)
	{
		tags[key] = value;
	}
}
