/*
 * Caches Android display metrics and device build strings in static properties, filled once by the
 * static constructor before any of them is first read. On Android it asks the current activity's
 * window manager for the default display, has it write its metrics into a fresh DisplayMetrics
 * object, and copies that object's fields. It then reads the static string fields of
 * android.os.Build. On every other platform nothing is assigned, so the numeric properties stay
 * zero and the string properties stay null.
 */
using UnityEngine;
using System;
using Random = System.Random;


public class AndroidSystemInfo
{
	static AndroidSystemInfo ()
	{
		// The Android Java bridge is only available on Android
		if (Application.platform == RuntimePlatform.Android)
		{
			// Each Java wrapper sits in a using block so its Java reference is disposed as soon as
			// its values have been copied into managed properties.
			using (var up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (var displayMetrics = new AndroidJavaClass ("android.util.DisplayMetrics"))
				using (var buildClass = new AndroidJavaClass ("android.os.Build"))
				{
					using (var display = new AndroidJavaObject ("android.util.DisplayMetrics")) {
						// The null-conditional calls skip the rest of the chain when the activity,
						// window manager or display is null. In that case getMetrics never runs,
						// and the fields below are read from the unfilled DisplayMetrics object.
						using (var activity = up.GetStatic<AndroidJavaObject> ("currentActivity"))
						using (var window = activity?.Call<AndroidJavaObject> ("getWindowManager"))
						using (var info = window?.Call<AndroidJavaObject> ("getDefaultDisplay"))
						{
							info?.Call ("getMetrics", display);
						
							// These reads must come after getMetrics, because that call is what
							// writes the display's values into this object.
							Density = display.Get<float> ("density");
							DensityDPI = display.Get<int> ("densityDpi");
							HeightPixels = display.Get<int> ("heightPixels");
							WidthPixels = display.Get<int> ("widthPixels");
							ScaledDensity = display.Get<float> ("scaledDensity");
							XDPI = display.Get<float> ("xdpi");
							YDPI = display.Get<float> ("ydpi");
						}
					}
					// Build exposes its values as static fields, so GetStatic reads class-level
					// values through this instance.
					using (var build = new AndroidJavaObject ("android.os.Build"))
					{
						Board = build.GetStatic<string> ("BOARD");
						BootLoader = build.GetStatic<string> ("BOOTLOADER");
						Brand = build.GetStatic<string> ("BRAND");
						CPU_ABI = build.GetStatic<string> ("CPU_ABI");
						CPU_ABI2 = build.GetStatic<string> ("CPU_ABI2");
						Device = build.GetStatic<string> ("DEVICE");
						Display = build.GetStatic<string> ("DISPLAY");
						FingerPrint = build.GetStatic<string> ("FINGERPRINT");
						Hardware = build.GetStatic<string> ("HARDWARE");
						Host = build.GetStatic<string> ("HOST");
						ID = build.GetStatic<string> ("ID");
						Manufacturer = build.GetStatic<string> ("MANUFACTURER");
						Model = build.GetStatic<string> ("MODEL");
						Product = build.GetStatic<string> ("PRODUCT");
						Serial = build.GetStatic<string> ("SERIAL");
						Tags = build.GetStatic<string> ("TAGS");
						Type = build.GetStatic<string> ("TYPE");
						User = build.GetStatic<string> ("USER");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The protected setters mean only this class or a subclass can overwrite the cached values.
	/// </summary>
	public static float Density { get; protected set; }
	public static int DensityDPI { get; protected set; }
	public static int HeightPixels { get; protected set; }
	public static int WidthPixels { get; protected set; }
	public static float ScaledDensity { get; protected set; }
	public static float XDPI { get; protected set; }
	public static float YDPI { get; protected set; }
	
	public static string Board { get; protected set; }
	public static string BootLoader { get; protected set; }
	public static string Brand { get; protected set; }
	public static string CPU_ABI { get; protected set; }
	public static string CPU_ABI2 { get; protected set; }
	public static string Device { get; protected set; }
	public static string Display { get; protected set; }
	public static string FingerPrint { get; protected set; }
	public static string Hardware { get; protected set; }
	public static string Host { get; protected set; }
	public static string ID { get; protected set; }
	public static string Manufacturer { get; protected set; }
	public static string Model { get; protected set; }
	public static string Product { get; protected set; }
	public static string Serial { get; protected set; }
	public static string Tags { get; protected set; }
	public static string Type { get; protected set; }
	public static string User { get; protected set; }
}
