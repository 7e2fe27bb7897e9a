/*
 * Android expansion file (OBB) download: CheckDownload starts it when needed, and boot waits
 * until IsDownloadComplete.
 */
using System;

public static class DownloadObb
{
	public static void CheckDownload()
	{
		throw new NotImplementedException();
	}

	public static bool IsDownloadComplete()
	{
		throw new NotImplementedException();
	}
}
