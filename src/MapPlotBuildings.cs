using System;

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

		public BenefitType GetBenefitType()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The build time after the player's reductions.
		/// </summary>
		public TimeSpan GetAdjustedBuildTime()
		{
			throw new NotImplementedException();
		}
	}

	public static void LoadData()
	{
		throw new NotImplementedException();
	}

	public static Info GetFromExternalID(int externalID)
	{
		throw new NotImplementedException();
	}
}
