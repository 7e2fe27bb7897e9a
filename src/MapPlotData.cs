/*
 * Holds the map plot table, which LoadData fills from the MapPlots.JSON file the ServerDataManager
 * delivers, and finds plots by id, with names localised through TextManager. Until that file
 * loads, the list is empty and every lookup finds nothing.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The map plot table: one Info per plot (state) of the map, with its name.
/// </summary>
public static class MapPlotData
{
	public class Info
	{
		public int id;
		public string name;
		public int[] adjacents;
	}

	static List<Info> plots = new List<Info>();

	public static void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("MapPlots.JSON", (data) =>
		{
			try
			{
				plots = JsonMapper.ToObject<List<Info>>(data);
			}
			catch (Exception)
			{
				// The list keeps its earlier contents when parsing fails.
				return false;
			}
			return true;
		});
	}

	public static Info Get(int plotID)
	{
		return plots.Find(x => x.id == plotID);
	}

	public static string GetLocalisedName(int plotID)
	{
		return TextManager.Msg(GetNonLocalisedName(plotID));
	}

	public static string GetNonLocalisedName(int plotID)
	{
		Info info = Get(plotID);
		// A plot id not in the table gives an empty name, not null.
		return (info != null) ? info.name : string.Empty;
	}
}
