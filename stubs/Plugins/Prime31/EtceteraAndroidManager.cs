// Stand-in for the Prime31 Etcetera Android plugin's manager: its notification event (no notification is ever delivered).
using System;

public static class EtceteraAndroidManager
{
#pragma warning disable 67
	public static event Action<string> notificationReceivedEvent;
#pragma warning restore 67
}
