// Stand-in for the Flurry analytics plugin: keeps the user id and the logged events, sends nothing.
using System.Collections.Generic;

public class FlurryAnalytics
{
	public struct LoggedEvent
	{
		public string eventName;
		public Dictionary<string, string> parameters;
		public bool isTimed;
	}

	private static readonly FlurryAnalytics instance = new FlurryAnalytics();

	public string userId;

	public readonly List<LoggedEvent> loggedEvents = new List<LoggedEvent>();

	public static FlurryAnalytics Instance()
	{
		return instance;
	}

	public void SetUserId(string userId)
	{
		this.userId = userId;
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		loggedEvents.Add(new LoggedEvent { eventName = eventName, parameters = parameters, isTimed = isTimed });
	}
}
