// Stand-in for the Prime31 Twitter Android plugin: initialises, but is never logged in; a login or a post
// reports failure through TwitterManager's events.
namespace Prime31
{
	public static class TwitterAndroid
	{
		public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme)
		{
			TwitterManager.RaiseInitialized();
		}

		public static void showLoginDialog(bool useExternalBrowserForAuthentication)
		{
			TwitterManager.RaiseLoginFailed("not signed in to Twitter");
		}

		public static bool isLoggedIn()
		{
			return false;
		}

		public static void postStatusUpdate(string status)
		{
			TwitterManager.RaiseRequestDidFail("not signed in to Twitter");
		}
	}
}
