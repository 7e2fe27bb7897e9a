using System;

/// <summary>
/// The base of the card classes (AbilityCard, CommodityCard, ...), which name a card's kind:
/// CardDefinitionManager pairs each definition class with one of them.
/// </summary>
public abstract class CardTypeBase
{
	/// <summary>
	/// The crew's own levels are gone: a card keeps no level, so it never reports a level change.
	/// </summary>
	public bool DEPRECATEDCharacterLevelChange(out int oldLevel, out int newLevel)
	{
		oldLevel = 0;
		newLevel = 0;
		return false;
	}

	/// <summary>
	/// A card keeps no experience, so it never reports a gain.
	/// </summary>
	public bool DEPRECATEDCharacterXPChange(out int oldXP, out int newXP)
	{
		oldXP = 0;
		newXP = 0;
		return false;
	}

	/// <summary>
	/// No level of a card needs experience.
	/// </summary>
	public float DEPRECATEDExpToNextLevel(int level)
	{
		return 0f;
	}
}
