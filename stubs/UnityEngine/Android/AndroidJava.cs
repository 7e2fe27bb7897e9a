// Part of the stand-in for the Unity engine: the Java bridge of Android builds. There is no Java VM
// here: a small device model (AndroidDevice below) answers the calls the game makes on
// UnityPlayer.currentActivity and its package manager; every other Get, GetStatic, Call and
// CallStatic answers the default value of its type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		internal string className { get; private set; }

		// The fields of a device model object (a PackageInfo's versionName and install times).
		internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public FieldType Get<FieldType>(string fieldName)
		{
			object val;
			return fields.TryGetValue(fieldName, out val) ? (FieldType)val : default(FieldType);
		}

		public void Set<FieldType>(string fieldName, FieldType val)
		{
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return (FieldType)(object)new AndroidJavaObject("android.app.Activity");
			return default(FieldType);
		}

		public void SetStatic<FieldType>(string fieldName, FieldType val)
		{
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			object result = AndroidDevice.Call(className, methodName, args);
			return result != null ? (ReturnType)result : default(ReturnType);
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return default(ReturnType);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	// What the Java bridge throws for a Java exception (here PackageManager.NameNotFoundException).
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}

	// The device: the game's own app is the only one installed. Its package name and version are the
	// settings UNITY_BUNDLE_IDENTIFIER and UNITY_BUNDLE_VERSION (else Unity's defaults for a project
	// that sets neither); it was installed, and never updated, when its data folder
	// (Application.persistentDataPath) was made.
	public static class AndroidDevice
	{
		public static readonly string packageName = Setting("UNITY_BUNDLE_IDENTIFIER", "com.Company.ProductName");
		public static readonly string versionName = Setting("UNITY_BUNDLE_VERSION", "1.0");

		// Milliseconds since 1970-01-01 UTC, as Android install times are; read once.
		public static readonly long installTime = (long)(Directory.GetCreationTimeUtc(Application.persistentDataPath) - DateTime.UnixEpoch).TotalMilliseconds;

		static string Setting(string name, string unset)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? unset : value;
		}

		internal static object Call(string className, string methodName, object[] args)
		{
			if (className == "android.app.Activity" && methodName == "getPackageName")
				return packageName;
			if (className == "android.app.Activity" && methodName == "getPackageManager")
				return new AndroidJavaObject("android.content.pm.PackageManager");
			if (className == "android.content.pm.PackageManager" && (methodName == "getPackageInfo" || methodName == "getApplicationInfo"))
			{
				if ((string)args[0] != packageName)
					throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + args[0]);
				if (methodName == "getApplicationInfo")
					return new AndroidJavaObject("android.content.pm.ApplicationInfo");
				AndroidJavaObject info = new AndroidJavaObject("android.content.pm.PackageInfo");
				info.fields["versionName"] = versionName;
				info.fields["firstInstallTime"] = installTime;
				info.fields["lastUpdateTime"] = installTime;
				return info;
			}
			return null;
		}
	}
}
