// Stand-in for the Leadbolt AppTracker Android ad plugin: no ad is ever available; every load or cache
// request is answered with onModuleFailedEvent.
using System;

namespace Leadbolt
{
	public static class AppTrackerAndroid
	{
		private const string NoAd = "no ad available";

#pragma warning disable 67
		public static event Action<string> onModuleClosedEvent;

		public static event Action<string, string, bool> onModuleFailedEvent;

		public static event Action<string> onModuleLoadedEvent;

		public static event Action<string> onModuleCachedEvent;

		public static event Action<bool> onMediaFinishedEvent;
#pragma warning restore 67

		public static void startSession(string appKey)
		{
		}

		public static void loadModule(string placement)
		{
			Fail(placement, false);
		}

		public static void loadModuleToCache(string placement, string userId)
		{
			Fail(placement, true);
		}

		private static void Fail(string placement, bool cached)
		{
			if (onModuleFailedEvent != null)
			{
				onModuleFailedEvent(placement, NoAd, cached);
			}
		}
	}
}
