using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The player level table: the level for an amount of XP (the player's own when none is given),
/// progress through the level, promotion levels and their reward cards, and the highest
/// attribute level each level allows.
/// </summary>
public static class PlayerPromotionData
{
	/// <summary>
	/// One level: the XP at which it starts, whether it is a promotion level and its reward
	/// cards, and the highest level of each attribute (in ProfileManager.Attribute order).
	/// </summary>
	public class Info
	{
		public int level;
		public int xp;
		public bool promotion;
		public string[] rewards;
		public int[] maxAttributeLevels;
	}

	static List<Info> levels = new List<Info>();

	public static void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("PlayerPromotion.JSON", (data) =>
		{
			try
			{
				levels = JsonMapper.ToObject<List<Info>>(data);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		});
	}

	static Info GetInfo(int level)
	{
		return levels.Find(x => x.level == level);
	}

	public static int GetLevel()
	{
		return GetLevel(MonoSingletonAuto<ProfileManager>.Instance.XP());
	}

	public static int GetLevel(int xp)
	{
		int level = levels[0].level;
		foreach (Info info in levels)
		{
			if (xp >= info.xp)
			{
				level = info.level;
			}
		}
		return level;
	}

	public static float GetNormalisedLevelProgress()
	{
		return GetNormalisedLevelProgress(MonoSingletonAuto<ProfileManager>.Instance.XP());
	}

	public static float GetNormalisedLevelProgress(int xp)
	{
		Info current = GetInfo(GetLevel(xp));
		Info next = GetInfo(current.level + 1);
		if (next == null)
		{
			return 1f;
		}
		return (float)(xp - current.xp) / (next.xp - current.xp);
	}

	public static float GetXPRequiredForNextLevel()
	{
		int xp = MonoSingletonAuto<ProfileManager>.Instance.XP();
		Info next = GetInfo(GetLevel(xp) + 1);
		return (next != null) ? next.xp - xp : 0f;
	}

	public static bool GetIsPromotionLevel(int level)
	{
		Info info = GetInfo(level);
		return info != null && info.promotion;
	}

	public static int GetNextPromotionLevel(int level)
	{
		Info next = levels.Find(x => x.level > level && x.promotion);
		return (next != null) ? next.level : level;
	}

	public static string[] GetRewardsForPromotionLevel(int level)
	{
		Info info = GetInfo(level);
		return (info != null && info.rewards != null) ? info.rewards : new string[0];
	}

	public static int GetMaxAttributeLevel(ProfileManager.Attribute attributeType)
	{
		return GetInfo(GetLevel()).maxAttributeLevels[(int)attributeType];
	}

	public static bool ArmourAttributeAtMaxLevel()
	{
		return MonoSingletonAuto<ProfileManager>.Instance.AttributeArmour() >= GetMaxAttributeLevel(ProfileManager.Attribute.Armour);
	}
}
