/*
 * Shows a web page (privacy policy, terms of service) in a web view.
 */
using System;
using UnityEngine;

public static class ZALVATIAWebManager
{
	/// <summary>
	/// No web-view plugin ships with this build: the page opens through the platform.
	/// </summary>
	public static void WebView(string url)
	{
		Application.OpenURL(url);
	}
}
