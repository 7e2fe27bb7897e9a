using System;

/// <summary>
/// The map plot table: one Info per plot (state) of the map, with its name.
/// </summary>
public static class MapPlotData
{
	public class Info
	{
		public int[] adjacents;
	}

	public static void LoadData()
	{
		throw new NotImplementedException();
	}

	public static Info Get(int plotID)
	{
		throw new NotImplementedException();
	}

	public static string GetLocalisedName(int plotID)
	{
		throw new NotImplementedException();
	}

	public static string GetNonLocalisedName(int plotID)
	{
		throw new NotImplementedException();
	}
}
