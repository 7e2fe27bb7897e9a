/*
 * Shows and hides a native activity indicator by calling two functions exported from the native
 * plugin library. Each call happens only when the lazily created Android Java class object is
 * non-null. A DllNotFoundException from a missing library is swallowed, so the call does nothing.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class ActivityIndicatorView
{
	private static AndroidJavaClass javaClass = null;
	private static AndroidJavaClass JavaClass
	{
		get
		{
			// Created on first access and cached in the static field, so later reads return the
			// same instance.
			if (javaClass == null)
				javaClass = new AndroidJavaClass("com.zalvatia.nativeplugin.ActivityIndicatorView");
			
			return javaClass;
		}
	}

	/// <summary>
	/// The style is always 0 and the scale always 1.0; sx and sy are passed through unchanged.
	/// </summary>
	public static void StartActivityIndicator(float sx,float sy)
	{
		if(JavaClass != null)
		{
			// Where the native plugin is not built in, there is no indicator to show.
			try { startActivityIndicator(sx, sy, 0, 1.0f); } catch (System.DllNotFoundException) { }
		}

    }

	public static void StopActivityIndicator()
	{
		if(JavaClass != null)
		{
			try { stopActivityIndicator(); } catch (System.DllNotFoundException) { }
		}
    }
  
    [DllImport("ZALVATIANativePlugin")]
	private static extern void startActivityIndicator(float sx, float sy, int style, float scale);

    [DllImport("ZALVATIANativePlugin")]
	private static extern void stopActivityIndicator();
}
