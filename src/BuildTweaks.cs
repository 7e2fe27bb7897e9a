using System;

/// <summary>
/// Switches set when the game is built, read by name.
/// </summary>
public static class BuildTweaks
{
	public static string GetValue(string name)
	{
		throw new NotImplementedException();
	}
}
