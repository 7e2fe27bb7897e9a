/*
 * Shows a web page (privacy policy, terms of service) in a web view.
 */
using System;

public static class ZALVATIAWebManager
{
	public static void WebView(string url)
	{
		throw new NotImplementedException();
	}
}
