using System;

/// <summary>
/// The player level table: the level for an amount of XP (the player's own when none is given),
/// progress through the level, promotion levels and their reward cards, and the highest
/// attribute level each level allows.
/// </summary>
public static class PlayerPromotionData
{
	public static void LoadData()
	{
		throw new NotImplementedException();
	}

	public static int GetLevel()
	{
		throw new NotImplementedException();
	}

	public static int GetLevel(int xp)
	{
		throw new NotImplementedException();
	}

	public static float GetNormalisedLevelProgress()
	{
		throw new NotImplementedException();
	}

	public static float GetNormalisedLevelProgress(int xp)
	{
		throw new NotImplementedException();
	}

	public static float GetXPRequiredForNextLevel()
	{
		throw new NotImplementedException();
	}

	public static bool GetIsPromotionLevel(int level)
	{
		throw new NotImplementedException();
	}

	public static int GetNextPromotionLevel(int level)
	{
		throw new NotImplementedException();
	}

	public static string[] GetRewardsForPromotionLevel(int level)
	{
		throw new NotImplementedException();
	}

	public static int GetMaxAttributeLevel(ProfileManager.Attribute attributeType)
	{
		throw new NotImplementedException();
	}

	public static bool ArmourAttributeAtMaxLevel()
	{
		throw new NotImplementedException();
	}
}
