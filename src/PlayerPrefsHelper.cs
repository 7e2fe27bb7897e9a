using UnityEngine;

public static class PlayerPrefsHelper
{
	// True if PlayerPrefs contains given key.
	// User UID is added to the key so that each user has per profile settings.
	public static bool ContainsKey(string key)
	{
		string storageKey = GenerateStorageKey(key);
		return PlayerPrefs.HasKey(storageKey);
	}

	// Save integer.
	// Key user UID is added so that each user has per profile settings.
	public static void WriteInt(string key,int val)
	{
		string storageKey = GenerateStorageKey(key);
		PlayerPrefs.SetInt(storageKey, val);
	}

	// Read integer.
	// Key user UID is added so that each user has per profile settings.
	// Default fallback can be specified should no key be found.
	public static int ReadInt(string key,int fallback)
	{
		string storageKey = GenerateStorageKey(key);
		return PlayerPrefs.GetInt(storageKey, fallback);
	}

	// Save boolean.
	// Key user UID is added so that each user has per profile settings.
	public static void WriteBool(string key,bool val)
	{
		string storageKey = GenerateStorageKey(key);
		int converted = val?1:0;
		PlayerPrefs.SetInt(storageKey, converted);
	}

	// Read boolean.
	// Key user UID is added so that each user has per profile settings.
	// Default fallback can be specified should no key be found.
	public static bool ReadBool(string key,bool fallback)
	{
		string storageKey = GenerateStorageKey(key);
		int coverted = fallback?1:0;
		int val = PlayerPrefs.GetInt(storageKey, coverted);
		return val == 1;
	}

	// Save string.
	// Key user UID is added so that each user has per profile settings.
	public static void WriteString(string key,string val)
	{
		string storageKey = GenerateStorageKey(key);
		PlayerPrefs.SetString(storageKey, val);
	}

	// Read string.
	// Key user UID is added so that each user has per profile settings.
	// Default fallback can be specified should no key be found.
	public static string ReadString(string key,string fallback)
	{
		string storageKey = GenerateStorageKey(key);
		return PlayerPrefs.GetString(storageKey, fallback);
	}

	// Save float.
	// Key user UID is added so that each user has per profile settings.
	public static void WriteFloat(string key,float val)
	{
		string storageKey = GenerateStorageKey(key);
		PlayerPrefs.SetFloat(storageKey, val);
	}

	// Read float.
	// Key user UID is added so that each user has per profile settings.
	// Default fallback can be specified should no key be found.
	public static float ReadFloat(string key,float fallback)
	{
		string storageKey = GenerateStorageKey(key);
		return PlayerPrefs.GetFloat(storageKey, fallback);
	}

	// Generates a key for storage.
	// Key is a combination of the user UID and suffix string.
	// Format: uid_suffix
	private static string GenerateStorageKey(string suffix)
	{
		string key = ((string)ProfileManager.Instance.GetUID()) + "_" + suffix;
		return key;
	}
}
