using System;
using UnityEngine;

/// <summary>
/// Switches set when the game is built, read by name: the build writes them as "name=value" lines
/// into the resource BuildTweaks; a switch that the build did not set is null.
/// </summary>
public static class BuildTweaks
{
	public static string GetValue(string name)
	{
		TextAsset tweaks = Resources.Load("BuildTweaks", typeof(TextAsset)) as TextAsset;
		if (tweaks == null)
		{
			return null;
		}
		foreach (string line in tweaks.text.Split('\n'))
		{
			int equals = line.IndexOf('=');
			if (equals > 0 && line.Substring(0, equals).Trim() == name)
			{
				return line.Substring(equals + 1).Trim();
			}
		}
		return null;
	}
}
