// Part of the stand-in for the Unity engine (assembly UnityEngine): PlayerPrefs, kept in the file
// PlayerPrefs.json under Application.persistentDataPath (written by Save and on quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		/// <summary>
		/// Unity keeps preferences in a platform store, such as the registry on Windows or a plist
		/// on macOS, not in a JSON file as here.
		/// </summary>
		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		// Each value is stored as [type, text], the type being "i", "f" or "s".
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						Dictionary<string, string[]> stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
						foreach (KeyValuePair<string, string[]> p in stored)
						{
							if (p.Value[0] == "i")
								s_Values[p.Key] = int.Parse(p.Value[1], CultureInfo.InvariantCulture);
							else if (p.Value[0] == "f")
								s_Values[p.Key] = float.Parse(p.Value[1], CultureInfo.InvariantCulture);
							else
								s_Values[p.Key] = p.Value[1];
						}
					}
				}
				return s_Values;
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Get(key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, defaultValue);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void Save()
		{
			Dictionary<string, string[]> stored = new Dictionary<string, string[]>();
			foreach (KeyValuePair<string, object> p in Values)
			{
				string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				stored[p.Key] = new[] { type, Convert.ToString(p.Value, CultureInfo.InvariantCulture) };
			}
			File.WriteAllText(FilePath, JsonSerializer.Serialize(stored));
		}
	}
}
