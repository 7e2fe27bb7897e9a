using System;
using UnityEngine;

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

	static MetaPlot FindMansion()
	{
		foreach (MetaPlot plot in MonoSingletonAuto<ProfileManager>.Instance.Plots)
		{
			MapPlotBuildings.Info info = MapPlotBuildings.GetFromExternalID(plot.ExternalID);
			if (info != null && info.bType == mansionBuildingType)
			{
				return plot;
			}
		}
		return null;
	}

	public static bool GetMapIsSetup()
	{
		return FindMansion() != null;
	}

	public static int GetNumberOwned()
	{
		return MonoSingletonAuto<ProfileManager>.Instance.Plots.FindAll(x => x.ExternalID != 0).Count;
	}

	public static int GetNumberOwned(string friendlyID)
	{
		return MonoSingletonAuto<ProfileManager>.Instance.Plots.FindAll(x =>
		{
			MapPlotBuildings.Info info = MapPlotBuildings.GetFromExternalID(x.ExternalID);
			return info != null && info.neededCard == friendlyID;
		}).Count;
	}

	public static int GetMaxBuildable()
	{
		return MonoSingletonAuto<ProfileManager>.Instance.Plots.Count;
	}

	public static int GetFreePlotID()
	{
		MetaPlot plot = MonoSingletonAuto<ProfileManager>.Instance.Plots.Find(x => x.ExternalID == 0);
		return (plot != null) ? plot.ID : -1;
	}

	public static MetaPlot GetPlotData(int stateIndex)
	{
		return MonoSingletonAuto<ProfileManager>.Instance.Plots.Find(x => x.ID == stateIndex);
	}

	public static int GetHomeStateIndex()
	{
		MetaPlot mansion = FindMansion();
		return (mansion != null) ? mansion.ID : -1;
	}

	public static int GetMansionLevel()
	{
		MetaPlot mansion = FindMansion();
		return (mansion != null) ? MapPlotBuildings.GetFromExternalID(mansion.ExternalID).level : 0;
	}

	public static bool GetIsMansionLevel1(MetaPlot plot)
	{
		MapPlotBuildings.Info info = MapPlotBuildings.GetFromExternalID(plot.ExternalID);
		return info != null && info.bType == mansionBuildingType && info.level == 1;
	}

	public static bool GetIsCartelMansion(MetaPlot plot)
	{
		MapPlotBuildings.Info info = MapPlotBuildings.GetFromExternalID(plot.ExternalID);
		return info != null && info.neededCard == "blueprintCartelMansion";
	}

	public static bool GetIsBust(MetaPlot plot)
	{
		return plot.Bust;
	}

	/// <summary>
	/// Every state costs the same to unlock: the tweak sheet's next plot unlock cost.
	/// </summary>
	public static int GetCostToPurchase(int stateIndex)
	{
		return MetaConstsManager.metaConsts.nextPlotUnlockCost;
	}

	public static bool GetCanSkipBuildTime(MetaPlot plot)
	{
		return plot.TimeTillUpgrade.IsInTheFuture();
	}

	public static void GetBuildingProgress(MetaPlot plot, out float progress, out string timeLeft)
	{
		TimeSpan span;
		GetBuildingProgress(plot, out progress, out span);
		timeLeft = FormatTimeLeft(span);
	}

	public static void GetBuildingProgress(MetaPlot plot, out float progress, out TimeSpan timeLeft)
	{
		TimeSpan total = plot.TimeTillUpgrade.Time() - plot.TimeStartedUpgrade.Time();
		timeLeft = plot.TimeTillUpgrade.SpanToServer();
		if (timeLeft < TimeSpan.Zero)
		{
			timeLeft = TimeSpan.Zero;
		}
		progress = (total.TotalSeconds > 0) ? Mathf.Clamp01((float)(1.0 - timeLeft.TotalSeconds / total.TotalSeconds)) : 1f;
	}

	/// <summary>
	/// False when the plot has no resource collection in progress; a full Extortion building stays at
	/// full progress, as it can still be extorted.
	/// </summary>
	public static bool GetResourceProgress(MetaPlot plot, out float progress, out string timeLeft)
	{
		progress = 0f;
		timeLeft = string.Empty;
		MapPlotBuildings.Info info = MapPlotBuildings.GetFromExternalID(plot.ExternalID);
		if (info == null || plot.TimeTillUpgrade.IsInTheFuture() || plot.Bust)
		{
			return false;
		}
		float elapsed = (float)plot.TimeTillUpgrade.SpanFromServer().TotalSeconds;
		if (elapsed >= info.incomeTime && info.GetBenefitType() != MapPlotBuildings.Info.BenefitType.Extortion)
		{
			return false;
		}
		progress = Mathf.Clamp01(elapsed / info.incomeTime);
		timeLeft = FormatTimeLeft(TimeSpan.FromSeconds(Mathf.Max(0f, info.incomeTime - elapsed)));
		return true;
	}

	public static int GetPlotResourcesForCollection(MetaPlot plot)
	{
		MapPlotBuildings.Info info = (plot != null) ? MapPlotBuildings.GetFromExternalID(plot.ExternalID) : null;
		if (info == null || plot.TimeTillUpgrade.IsInTheFuture() || plot.Bust)
		{
			return 0;
		}
		float elapsed = (float)plot.TimeTillUpgrade.SpanFromServer().TotalSeconds;
		return Mathf.FloorToInt(info.storedCash * Mathf.Clamp01(elapsed / info.incomeTime));
	}

	public static bool GetDoesPlotHaveResourcesForCollection(MetaPlot plot)
	{
		MapPlotBuildings.Info info = MapPlotBuildings.GetFromExternalID(plot.ExternalID);
		if (info == null)
		{
			return false;
		}
		if (info.GetBenefitType() == MapPlotBuildings.Info.BenefitType.Cash)
		{
			return GetPlotResourcesForCollection(plot) > 0;
		}
		float progress;
		string timeLeft;
		// An Extortion building while it earns: the map readies it at canExtortThresHold, and once extorted it can be
		// squeezed again below that (where a collect at or below safeExtortionThreshold leaves it bust).
		if (info.GetBenefitType() == MapPlotBuildings.Info.BenefitType.Extortion)
		{
			return GetResourceProgress(plot, out progress, out timeLeft);
		}
		return !plot.TimeTillUpgrade.IsInTheFuture() && !plot.Bust && !GetResourceProgress(plot, out progress, out timeLeft);
	}

	public static bool GetHasSeenTribute(MetaID chestID)
	{
		return PlayerPrefs.GetInt("TributeSeen_" + chestID, 0) == 1;
	}

	public static void MarkTributeAsSeen(MetaID chestID)
	{
		PlayerPrefs.SetInt("TributeSeen_" + chestID, 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The cost of attacking an enemy base, as "friendlyID:amount".
	/// </summary>
	public static string GetPVPEnemyAttackCost()
	{
		return MonoSingletonAuto<PVPManager>.Instance.attackCost;
	}

	static string FormatTimeLeft(TimeSpan span)
	{
		return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
	}
}
