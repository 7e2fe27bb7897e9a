using System;

/// <summary>
/// Questions about the player's map, answered from the profile's plots and chests and the plot
/// and building tables: which plots are owned and free, build and resource progress, costs,
/// the mansion and home state, tributes seen, and the cost of attacking an enemy base.
/// </summary>
public static class PlayerMapManager
{
	/// <summary>
	/// The MapPlotBuildings bType of the mansion.
	/// </summary>
	public static readonly string mansionBuildingType = "Mansion";

	public static bool GetMapIsSetup()
	{
		throw new NotImplementedException();
	}

	public static int GetNumberOwned()
	{
		throw new NotImplementedException();
	}

	public static int GetNumberOwned(string friendlyID)
	{
		throw new NotImplementedException();
	}

	public static int GetMaxBuildable()
	{
		throw new NotImplementedException();
	}

	public static int GetFreePlotID()
	{
		throw new NotImplementedException();
	}

	public static MetaPlot GetPlotData(int stateIndex)
	{
		throw new NotImplementedException();
	}

	public static int GetHomeStateIndex()
	{
		throw new NotImplementedException();
	}

	public static int GetMansionLevel()
	{
		throw new NotImplementedException();
	}

	public static bool GetIsMansionLevel1(MetaPlot plot)
	{
		throw new NotImplementedException();
	}

	public static bool GetIsCartelMansion(MetaPlot plot)
	{
		throw new NotImplementedException();
	}

	public static bool GetIsBust(MetaPlot plot)
	{
		throw new NotImplementedException();
	}

	public static int GetCostToPurchase(int stateIndex)
	{
		throw new NotImplementedException();
	}

	public static bool GetCanSkipBuildTime(MetaPlot plot)
	{
		throw new NotImplementedException();
	}

	public static void GetBuildingProgress(MetaPlot plot, out float progress, out string timeLeft)
	{
		throw new NotImplementedException();
	}

	public static void GetBuildingProgress(MetaPlot plot, out float progress, out TimeSpan timeLeft)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// False when the plot has no resource collection in progress.
	/// </summary>
	public static bool GetResourceProgress(MetaPlot plot, out float progress, out string timeLeft)
	{
		throw new NotImplementedException();
	}

	public static int GetPlotResourcesForCollection(MetaPlot plot)
	{
		throw new NotImplementedException();
	}

	public static bool GetDoesPlotHaveResourcesForCollection(MetaPlot plot)
	{
		throw new NotImplementedException();
	}

	public static bool GetHasSeenTribute(MetaID chestID)
	{
		throw new NotImplementedException();
	}

	public static void MarkTributeAsSeen(MetaID chestID)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The cost of attacking an enemy base, as "friendlyID:amount".
	/// </summary>
	public static string GetPVPEnemyAttackCost()
	{
		throw new NotImplementedException();
	}
}
