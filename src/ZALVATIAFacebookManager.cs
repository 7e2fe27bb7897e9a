/*
 * Wraps the Facebook SDK: start-up, login and logout, whether the Facebook app is installed, and
 * profile pictures of Facebook users.
 */
using System;
using UnityEngine;

public static class ZALVATIAFacebookManager
{
	/// <summary>
	/// The SDK here (FB) needs no start-up call.
	/// </summary>
	public static void Init()
	{
	}

	/// <summary>
	/// The SDK answers every login; callers read FB.IsLoggedIn, which the SDK here never sets, so
	/// the answer carries nothing.
	/// </summary>
	public static void Login(Action<FBResult> callback)
	{
		callback(new FBResult());
	}

	/// <summary>
	/// Nobody is ever logged in, so there is no session to end.
	/// </summary>
	public static void Logout()
	{
	}

	public static bool IsFacebookAppInstalled()
	{
		// getApplicationInfo throws when the package is absent, so the result stays false.
		bool installed = false;
		try {
			using (AndroidJavaClass unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject currentActivity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager")) {
				using (packageManager.Call<AndroidJavaObject>("getApplicationInfo", "com.facebook.katana", 0)) {
					installed = true;
				}
			}
		} catch {
		}
		return installed;
	}

	/// <summary>
	/// A picture request needs a signed-in session; without one the SDK answers with an empty
	/// result (no texture).
	/// </summary>
	public static void GetProfilePicture(string facebookID, int width, int height, Action<FBResult> callback)
	{
		callback(new FBResult());
	}
}
