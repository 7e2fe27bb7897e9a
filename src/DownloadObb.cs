/*
 * Android expansion file (OBB) download: CheckDownload starts it when needed, and boot waits
 * until IsDownloadComplete.
 */
using System;
using System.IO;
using UnityEngine;
using ZALVATIA;

public static class DownloadObb
{
	private static string expansionFilePath;

	/// <summary>
	/// A build that uses expansion files names its main OBB; boot waits for that file.
	/// </summary>
	public static void CheckDownload()
	{
		expansionFilePath = null;
		if (ZALVATIABuildSettings.UseAPKExpansionFiles)
		{
			string fileName = string.Format("main.{0}.{1}.obb", ZALVATIABuildSettings.AndroidBundleVersionCode, ZALVATIABuildSettings.AndroidBundleIdentifier);
			expansionFilePath = Path.Combine(Path.Combine(Application.persistentDataPath, "obb"), fileName);
		}
	}

	public static bool IsDownloadComplete()
	{
		return expansionFilePath == null || File.Exists(expansionFilePath);
	}
}
