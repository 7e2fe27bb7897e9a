using System;

/// <summary>
/// The base of the card classes (AbilityCard, CommodityCard, ...), which name a card's kind:
/// CardDefinitionManager pairs each definition class with one of them.
/// </summary>
public abstract class CardTypeBase
{
	public bool DEPRECATEDCharacterLevelChange(out int oldLevel, out int newLevel)
	{
		throw new NotImplementedException();
	}

	public bool DEPRECATEDCharacterXPChange(out int oldXP, out int newXP)
	{
		throw new NotImplementedException();
	}

	public float DEPRECATEDExpToNextLevel(int level)
	{
		throw new NotImplementedException();
	}
}
