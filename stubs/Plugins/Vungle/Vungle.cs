// Stand-in for the Vungle video-ad plugin: no ad is ever available, so none plays and no ad event is raised.
using System;

public static class Vungle
{
#pragma warning disable 67
	public static event Action onAdStartedEvent;

	public static event Action onAdEndedEvent;

	public static event Action<double, double> onAdViewedEvent;

	public static event Action onCachedAdAvailableEvent;
#pragma warning restore 67

	public static void init(string androidAppId, string iosAppId)
	{
	}

	public static bool isAdvertAvailable()
	{
		return false;
	}

	public static void playAd(bool incentivized, string user, int orientation)
	{
	}
}
