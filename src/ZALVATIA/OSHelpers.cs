/*
 * Works out which platform the program runs on and turns that into a folder for log files.
 * GetOperatingSystem checks Unity's runtime platform first and, for desktop builds, falls back to
 * System.Environment.OSVersion. GetLogDirectory takes such an OSType and builds a path from a
 * per-platform base folder plus the company and project names in ProjectGlobals.
 * GetOperatingSystem never returns WSAPlayer, but GetLogDirectory still handles it when a caller
 * passes it directly.
 */
using System;
using UnityEngine;
namespace ZALVATIA
{
	public static class OSHelpers
	{
		public enum OSType
		{
			WebPlayer, // don't know what this is, but might as well
			WindowsXP,
			WindowsVista7,
			MacOS,
			Unix,
			IOS,
			Android,
			WP8Player,
			WSAPlayer
		}
		
		public static OSHelpers.OSType GetOperatingSystem()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					return OSHelpers.OSType.IOS;
				case RuntimePlatform.Android:
					return OSHelpers.OSType.Android;
				case RuntimePlatform.WP8Player:
					return OSHelpers.OSType.WP8Player;
				default:
				{
					OperatingSystem os = System.Environment.OSVersion;
					switch (os.Platform)
					{
						case PlatformID.Win32S:
						case PlatformID.Win32Windows:
						case PlatformID.Win32NT:
						case PlatformID.WinCE:
						{
							// Windows Vista reports major version 6 and Windows 7 reports 6.1, so
							// both map to WindowsVista7, while major 5 (XP) maps to WindowsXP.
							bool isVistaOrAbove = os.Version.Major >= 6;
							return isVistaOrAbove ? OSHelpers.OSType.WindowsVista7 : OSHelpers.OSType.WindowsXP;
						}
						case PlatformID.Unix:
						{
							// We need to figure out if this is Mac / OS X or most likely Linux.
							// There doesn't seem to be a good way to do this in C# except this slightly ugly way.
							string variant = SystemInfo.operatingSystem;
							// A Mac can report the Unix platform ID, so Unity's OS description
							// string is checked for a "Mac OS" prefix to tell it apart from other
							// Unix systems.
							if(variant.StartsWith("Mac OS"))
								return OSHelpers.OSType.MacOS;
							else
								return OSHelpers.OSType.Unix;
						}
						case PlatformID.MacOSX:
						{
							return OSHelpers.OSType.MacOS;
						}
						case System.PlatformID.Xbox:
						{
							return OSHelpers.OSType.WebPlayer;
						}
					}
					// PlatformID values that are not listed leave the inner switch and fall
					// through to the WebPlayer result below.
					break;
				}
			}
			
			return OSHelpers.OSType.WebPlayer;
		}
		
		public static string GetLogDirectory(OSHelpers.OSType type)
		{
			// The home folder falls back to TMP and then to "." (the working directory). Only the
			// MacOS and default branches use it.
			string homepath = Environment.GetEnvironmentVariable("HOME");
			
			if (String.IsNullOrEmpty(homepath))
			{
				homepath = Environment.GetEnvironmentVariable("TMP");
				
				if (String.IsNullOrEmpty(homepath))
				{
					homepath = ".";
				}
			}
			
			// For example, CompanyName "Acme" and ProjectName "Game" give "Acme_Game".
			string projConcat = ProjectGlobals.CompanyName + "_" + ProjectGlobals.ProjectName;
			
			switch (type)
			{
				case OSHelpers.OSType.MacOS:
					return homepath + "/Library/Logs/" + projConcat;
				case OSHelpers.OSType.WindowsXP:
					return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/" + projConcat + "/Logs";
				case OSHelpers.OSType.WindowsVista7:
					return System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/" + projConcat + "/Logs";
				case OSHelpers.OSType.IOS:
				{
					// Drops the last five characters of dataPath and then the last path segment.
					// For example, "/a/b/App.app/Data" becomes "/a/b/App.app", then "/a/b", giving
					// "/a/b/Documents/Logs".
					string directory = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
					directory = directory.Substring(0, directory.LastIndexOf('/'));
					return directory + "/Documents/Logs";
				}
				case OSHelpers.OSType.Android:
				{
					string directory = Application.persistentDataPath;
					// Uses the parent of persistentDataPath. For example, "/x/y/files" gives
					// "/x/y/Logs".
					directory = directory.Substring(0, directory.LastIndexOf('/'));
					return directory + "/Logs";
				}
				case OSHelpers.OSType.WP8Player:
				case OSHelpers.OSType.WSAPlayer:
				{
					return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/" + projConcat + "/Logs";
				}
				default:
					// Covers Unix and WebPlayer, giving a hidden folder in the home path, such as
					// "HOME/.Acme_Game".
					return homepath + "/." + projConcat;
			}
		}
	}
}
