// Stand-in for the Prime31 Twitter plugin's TwitterManager: the plugin's events.
using System;

namespace Prime31
{
	public static class TwitterManager
	{
#pragma warning disable 67
		public static event Action twitterInitializedEvent;

		public static event Action<string> loginSucceededEvent;

		public static event Action<string> loginFailedEvent;

		public static event Action<object> requestDidFinishEvent;

		public static event Action<string> requestDidFailEvent;

		public static event Action<bool> tweetSheetCompletedEvent;
#pragma warning restore 67

		/// <summary>
		/// These raise the events at once when TwitterAndroid calls them, in place of the plugin's
		/// native callbacks.
		/// </summary>
		internal static void RaiseInitialized()
		{
			if (twitterInitializedEvent != null)
			{
				twitterInitializedEvent();
			}
		}

		internal static void RaiseLoginFailed(string error)
		{
			if (loginFailedEvent != null)
			{
				loginFailedEvent(error);
			}
		}

		internal static void RaiseRequestDidFail(string error)
		{
			if (requestDidFailEvent != null)
			{
				requestDidFailEvent(error);
			}
		}
	}
}
