using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The building table: one Info per building level, found by the building's external id.
/// </summary>
public static class MapPlotBuildings
{
	public class Info
	{
		public enum BenefitType
		{
			Cash,
			Extortion,
			Gacha,
		}

		public int externalID;
		public string friendlyID;
		public string bType;
		public int level;
		public int minLevel;
		public bool sellable;
		public int refund;
		public string neededCard;
		public string modelV2;
		public BuffManager.Buffs buffType;
		public float buffValue;
		public int storedCash;
		public string benefit;
		public int buildTime;
		public int incomeTime;

		public BenefitType GetBenefitType()
		{
			return (BenefitType)Enum.Parse(typeof(BenefitType), benefit);
		}

		/// <summary>
		/// The build time after the player's reductions: the business attribute, remapped, is the
		/// percentage taken off buildTime.
		/// </summary>
		public TimeSpan GetAdjustedBuildTime()
		{
			int reduction = MonoSingletonAuto<ProfileManager>.Instance.AttributeBusinessRemapValue();
			return TimeSpan.FromSeconds(buildTime * (100 - reduction) / 100.0);
		}
	}

	static List<Info> buildings = new List<Info>();

	public static void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("MapPlotBuildings.JSON", (data) =>
		{
			try
			{
				buildings = JsonMapper.ToObject<List<Info>>(data);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		});
	}

	public static Info GetFromExternalID(int externalID)
	{
		return buildings.Find(x => x.externalID == externalID);
	}
}
