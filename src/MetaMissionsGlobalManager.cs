using System;

/// <summary>
/// The missions table, loaded at boot from the master list, from which the available missions
/// are built.
/// </summary>
public static class MetaMissionsGlobalManager
{
	public static void LoadData()
	{
		throw new NotImplementedException();
	}

	public static void BuildData()
	{
		throw new NotImplementedException();
	}
}
