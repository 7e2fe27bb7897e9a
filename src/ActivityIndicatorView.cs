using UnityEngine;
using System.Runtime.InteropServices;

public class ActivityIndicatorView
{
	private static AndroidJavaClass javaClass = null;
	private static AndroidJavaClass JavaClass
	{
		get
		{
			if (javaClass == null)
				javaClass = new AndroidJavaClass("com.zalvatia.nativeplugin.ActivityIndicatorView");
			
			return javaClass;
		}
	}

	public static void StartActivityIndicator(float sx,float sy)
	{
		if(JavaClass != null)
		{
			startActivityIndicator(sx, sy, 0, 1.0f);
		}

    }

	public static void StopActivityIndicator()
	{
		if(JavaClass != null)
		{
			stopActivityIndicator();
		}
    }
  
    [DllImport("ZALVATIANativePlugin")]
	private static extern void startActivityIndicator(float sx, float sy, int style, float scale);

    [DllImport("ZALVATIANativePlugin")]
	private static extern void stopActivityIndicator();
}
