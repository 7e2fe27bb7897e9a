/*
 * Wraps the Android plugin for sign-in and posting. Init starts the plugin, and its callback,
 * handled by the listener, sets isInitialized. PostMessage runs a coroutine on the auto-created
 * singleton that logs in if needed and then posts. The static flags are shared with the listener,
 * which clears isLoggingIn when login ends.
 */
using UnityEngine;
using System.Collections;
using ZALVATIA;


public class ZALVATIATwitterManager : MonoSingletonAuto<ZALVATIATwitterManager>
{
	public static bool isInitialized = false;
	public static bool isLoggingIn = false;
	static bool isLoggedIn = false;
	
		
	void Start()
	{

	}

	
	public static void Init()
	{
		init();
	}
	
	static void init()
	{
		Prime31.TwitterAndroid.init(ZALVATIAPluginSettings.TwitterKey, ZALVATIAPluginSettings.TwitterSecret, "twitterplugin");
	}
	

	/// <summary>
	/// Does nothing until the plugin is initialised, or when already logged in. After showing the
	/// login dialog it waits a frame at a time while isLoggingIn holds, then stores the plugin's
	/// own login state.
	/// </summary>
	public static IEnumerator Login()
	{
		if (isInitialized == true)
		{
			if (isLoggedIn == false)
			{
				isLoggingIn = true;
				Prime31.TwitterAndroid.showLoginDialog(false);
				
				while (isLoggingIn == true)
				{
					yield return Core.WaitForEndOfFrame;
				}
				
				isLoggedIn = Prime31.TwitterAndroid.isLoggedIn();
			}
		}
	}
	
	
	/// <summary>
	/// Silently drops the message unless the plugin is both initialised and logged in.
	/// </summary>
	public static void Post(string message, string link)
	{
		if (isInitialized)
		{
			if (isLoggedIn)
			{
				Prime31.TwitterAndroid.postStatusUpdate(message);
			}
		}
	}
	
	
	public static IEnumerator DoPostMessage(string message, string link)
	{
		yield return MonoSingletonAuto<ZALVATIATwitterManager>.Instance.StartCoroutine(Login());
		Post(message, link);
	}

	
	public static void PostMessage(string message, string link)
	{
		MonoSingletonAuto<ZALVATIATwitterManager>.Instance.StartCoroutine(DoPostMessage(message, link));
	}
	
	public static bool IsTwitterAppInstalled()
	{
		// getApplicationInfo throws when the package is absent, so the empty catch leaves the
		// result false. The using blocks dispose each Java reference.
		bool installed = false;
		try {
			using (AndroidJavaClass unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject currentActivity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager")) {
                using (
				packageManager.Call<AndroidJavaObject>("getApplicationInfo",
				                                       "com.twitter.android", 0)) {
					installed = true;
				}
			}
		} catch  {
		}
		return installed;
	}
}
