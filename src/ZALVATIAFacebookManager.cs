/*
 * Wraps the Facebook SDK: start-up, login and logout, whether the Facebook app is installed, and
 * profile pictures of Facebook users.
 */
using System;
using UnityEngine;

public static class ZALVATIAFacebookManager
{
	public static void Init()
	{
		throw new NotImplementedException();
	}

	public static void Login(Action<FBResult> callback)
	{
		throw new NotImplementedException();
	}

	public static void Logout()
	{
		throw new NotImplementedException();
	}

	public static bool IsFacebookAppInstalled()
	{
		throw new NotImplementedException();
	}

	public static void GetProfilePicture(string facebookID, int width, int height, Action<FBResult> callback)
	{
		throw new NotImplementedException();
	}
}
