// Stand-in for the Prime31 Etcetera Android plugin: scheduled local notifications are kept (none is ever
// delivered); no SMS composer is available unless a test says so; no composer is shown, the last one's text is kept.
using System.Collections.Generic;

public static class EtceteraAndroid
{
	public struct ScheduledNotification
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string extraData;
		public string smallIcon;
		public string largeIcon;
	}

	public static readonly Dictionary<int, ScheduledNotification> scheduledNotifications = new Dictionary<int, ScheduledNotification>();

	public static void checkForNotifications()
	{
	}

	public static void scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
	{
		scheduledNotifications[requestCode] = new ScheduledNotification { secondsFromNow = secondsFromNow, title = title, subtitle = subtitle, tickerText = tickerText, extraData = extraData, smallIcon = smallIcon, largeIcon = largeIcon };
	}

	public static void cancelNotification(int requestCode)
	{
		scheduledNotifications.Remove(requestCode);
	}

	public static bool smsComposerAvailable = false;
	public static string smsBody, emailToAddress, emailSubject, emailText;

	public static bool isSMSComposerAvailable()
	{
		return smsComposerAvailable;
	}

	public static void showSMSComposer(string body)
	{
		smsBody = body;
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		emailToAddress = toAddress;
		emailSubject = subject;
		emailText = text;
	}
}
