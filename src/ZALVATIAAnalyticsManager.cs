/*
 * Gathers device, install and locale fields once, then logs each analytics event to Flurry by
 * merging those fields with the event's own parameters and cutting the result into chunks of at
 * most ten string entries, each sent as its own event. Version, package name and install times
 * come from the Android package manager through JNI the first time any of the four lazy properties
 * is read. LogEvent drives the flow: SplitParams fills the shared paramDics list, and LogEvent
 * sends it and then clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**  
 * ZALVATIA Analytics Manager
 */
public sealed class ZALVATIAAnalyticsManager : MonoSingletonAuto<ZALVATIAAnalyticsManager>
{
	/// <summary>
	/// Null or zero marks a value not read yet; any getter below that sees this calls
	/// GetVersionInfo, which fills all four at once.
	/// </summary>
	private static string m_bundleVersion = null;
	private static string m_bundleIdentifier = null;
    private static long m_firstInstallTime = 0;
    private static long m_lastUpdateTime = 0;

    private static Dictionary<string, object> m_commonPayload = new Dictionary<string, object> (64);

	/// <summary>
	/// Returns the live dictionary, so any key a caller adds here is sent with every later event.
	/// </summary>
	public static Dictionary<string, object> CommonPayload
	{
		get { return m_commonPayload; }
	}
	
	public static string BundleVersion
	{
		get 
		{
			if (m_bundleVersion == null) GetVersionInfo();
			return m_bundleVersion;
		}
	}
	
	public static string BundleIdentifier
	{
		get 
		{
			if (m_bundleIdentifier == null) GetVersionInfo();
			return m_bundleIdentifier;
		}
	}

    public static long FirstInstallTime
    {
        get
        {                        
            if (m_firstInstallTime == 0) GetVersionInfo();
            return m_firstInstallTime;
        }
    }

    public static long LastUpdateTime
    {
        get
        {            
            if (m_lastUpdateTime == 0) GetVersionInfo();
            return m_lastUpdateTime;
        }
    }

    /// <summary>
    /// Treats the value as milliseconds since 1970-01-01 UTC, as Android install times are; for
    /// example, 86400000 gives 1970-01-02T00:00:00Z with Kind Utc.
    /// </summary>
    private static DateTime FromEpochTime(long epochTime)
    {
        DateTime jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return jan1st1970.AddMilliseconds((double)epochTime);
    }

#region common service
//	Convinience methods
	public static float TimeSpanAsSecs(TimeSpan ts)
	{
		// Rounds to two decimals with Math.Round's default to-even midpoint rule, so 90.456
		// seconds gives 90.46.
		return (float)Math.Round(ts.TotalSeconds,2);
	}
	
	public static float TimeSpanAsMins(TimeSpan ts)
	{
		return (float)Math.Round(ts.TotalMinutes,2);
	}

    public static DateTime SetTimeZero(DateTime dt)
	{
        return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0, dt.Kind);
	}

    /// <summary>
    /// ISO 8601 UTC Time Format
    /// </summary>
    public static string ToISO8601(DateTime dateTime)
    {
        // The trailing Z is literal and no conversion happens, so the input must already be UTC;
        // output from FromEpochTime is.
        return dateTime.ToString("yyyy-MM-dd'T'HH':'mm':'ss.fff'Z'");
    }

    /// <summary>
    /// UTC Time
    /// </summary>
    public static DateTime FromISO8601(string dateTime)
    {
        DateTime result;
        // The return value is ignored; on a bad string TryParse leaves DateTime.MinValue, and that
        // is returned.
        DateTime.TryParse(dateTime, null, System.Globalization.DateTimeStyles.RoundtripKind, out result);
        return result;
    }

	public static String GetOsType()
	{
        return "Android";
	}

	public static String GetDeviceModel()
	{
        return SystemInfo.deviceModel;
	}

    public static string GetSystemDevice()
    {
        return AndroidSystemInfo.Device;
    }

    public static string GetSystemHardware()
    {
        return AndroidSystemInfo.Hardware;
    }
	
	public static String GetCountry()
	{
		return MonoSingletonAuto<LanguageManager>.Instance.SystemCountryCode;
	}

    public static String GetSysLanguage()
    {
        return MonoSingletonAuto<LanguageManager>.Instance.SystemLanguage;        
    }
    
    /// <summary>
    /// Reads the package name from the current Unity activity, then fetches that package's info for
    /// versionName and the two install times.
    /// </summary>
    private static void GetVersionInfo()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            m_bundleIdentifier = activity.Call<string>("getPackageName");
            AndroidJavaObject packageInfo = activity.Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getPackageInfo", new object[] { m_bundleIdentifier, 0 });
            m_bundleVersion = packageInfo.Get<string>("versionName");
            m_firstInstallTime = packageInfo.Get<long>("firstInstallTime");
            m_lastUpdateTime = packageInfo.Get<long>("lastUpdateTime");    
        }

        if (m_bundleIdentifier == null) m_bundleIdentifier = "0";
        if (m_bundleVersion == null) m_bundleVersion = "0";
    }
#endregion

    /// <summary>
    /// Used before every ToLower in the payload, since ToLower would throw on null.
    /// </summary>
    public static string FixNull(string str)
    {
        return (str != null) ? str : String.Empty;
    }
    
    private static void GenerateCommonPayload()
    {         
        // The "device" key marks the payload as built, so the fields are gathered once unless a
        // caller removes that key.
        if (!m_commonPayload.ContainsKey("device"))
        {
            // replace string.Empty for null

            DateTime time = FromEpochTime(FirstInstallTime);                              
            
            m_commonPayload["vendor_id"] = FixNull(SystemInfo.deviceUniqueIdentifier).ToLower();
            m_commonPayload["os_type"] = FixNull(GetOsType()).ToLower();
            m_commonPayload["os_version"] = FixNull(SystemInfo.operatingSystem).ToLower();
            m_commonPayload["device"] = FixNull(GetDeviceModel()).ToLower();
            m_commonPayload["sys_device"] = FixNull(GetSystemDevice()).ToLower();
            m_commonPayload["sys_hardware"] = FixNull(GetSystemHardware()).ToLower();
            m_commonPayload["sw_version"] = FixNull(BundleVersion).ToLower();
            m_commonPayload["sw_bundle"] = FixNull(BundleIdentifier).ToLower();
            m_commonPayload["build_number"] = FixNull(GlobalVersion.Version).ToLower();
            m_commonPayload["country_code"] = FixNull(GetCountry()).ToLower();
            // Timestamps are not lowercased, which keeps the T and Z; installed_on is the same
            // instant cut to midnight UTC.
            m_commonPayload["installed_at"] = FixNull(ToISO8601(time));
            m_commonPayload["installed_on"] = FixNull(ToISO8601(SetTimeZero(time)));
            m_commonPayload["data1_indicator"] = DeviceSettings.IsJailBroken();
            m_commonPayload["sys_language"] = FixNull(GetSysLanguage()).ToLower();
            
        }
    }
    
	// Use this for initialization
	void Start()
	{
        Debug.Log("ZALVATIAAnalyticsManager.Start()");
	}
	
    /// <summary>
    /// Shared between SplitParams and LogEvent; it holds one event's chunks only until LogEvent
    /// clears it.
    /// </summary>
    private static readonly List<Dictionary<string, string>> paramDics = new List<Dictionary<string, string>>(32);

    /// <summary>
    /// Writes the 14 common fields first and then the event's parameters, opening a new chunk
    /// whenever the current one holds ten. With 8 event parameters this gives a chunk of 10 common
    /// fields, then one of 4 common plus 6 event, then one of 2 event.
    /// </summary>
    private static void SplitParams(Dictionary<string, object> parameters)
    {
        Dictionary<string, string> piece = null;
        paramDics.Clear();

        // Merge common payload into event payload first so that we get the chance to share the same event id.
        GenerateCommonPayload();
        foreach (KeyValuePair<string, object> pair in m_commonPayload)
        {
            if (piece == null || piece.Count == 10)
            {
                piece = new Dictionary<string, string>(10);
                paramDics.Add(piece);
            }
            // A null value here throws NullReferenceException before any chunk is sent.
            piece[pair.Key] = pair.Value.ToString();
        }

        foreach (KeyValuePair<string, object> pair in parameters)
        {
            if (piece == null || piece.Count == 10)
            {
                piece = new Dictionary<string, string>(10);
                paramDics.Add(piece);
            }
            piece[pair.Key] = pair.Value.ToString();
        }
    }

    public static void LogEvent(string eventId, Dictionary<string, object> parameters, DateTime eventTimestamp)
    {
        SplitParams(parameters);
        for (int i = 0; i < paramDics.Count; i++)
        {
            // The chunk index is appended to the ID, so "level_end" with three chunks is sent as
            // "level_end0", "level_end1" and "level_end2".
            String extEventId = eventId + i;
            FlurryAnalytics.Instance().LogEvent(extEventId, paramDics[i], false);
        }
        paramDics.Clear();
    }

    public static void LogError(string errorId, string message, string errorClass)
    {
    }
}
