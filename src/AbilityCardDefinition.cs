/*
 * Holds one ability card's data as deserialised from JSON, and turns the number in its subtext
 * into mastery limits. It also pulses or flashes the HUD skill button in the slot it was assigned.
 */
using System;
using UnityEngine;

public class AbilityCardDefinition : CardDefinition
{
	public string actionType;
	public int [] awardExIDs;
	public string uiGroup;
	public string subText;
	public int level;
	/// <summary>
	/// The stat, condition and amount arrays are read in parallel by index k.
	/// </summary>
	public string[] modifyStatA;
	public string[] conditionA;
	public string[] modifyAmountA;
	public int masteryInc;
	public int maxMastery;
	public int hudSkillIdx;
	public bool pulsing = false;

	public AbilityCardDefinition() : base() {}

	/// <summary>
	/// Gives a brief non-persistent pulse only while the card is not already pulsing persistently.
	/// </summary>
	public void FlashCard()
	{
		if (!pulsing)
		{
			HUD_3DSkillButton.Instance.PulseSkillActiveHUD(hudSkillIdx,false);
		}
	}
	public void PulseCard()
	{
		pulsing = true;
		HUD_3DSkillButton.Instance.PulseSkillActiveHUD(hudSkillIdx,true);
	}
	/// <summary>
	/// Strips up to two trailing characters: "25" gives 25, "25%" gives 25, and "25ms" gives 25 on
	/// the third try. Empty or non-numeric text gives 0.
	/// </summary>
	public int GetSubTextStatValue()
	{
		// Parse out the subText like if its <VALUE>%
		int statValue = 0;
		if (!Int32.TryParse(subText,out statValue))
		{
			if (subText.Length > 1)
			{
				if (!Int32.TryParse(subText.Substring(0,subText.Length-1),out statValue))
				{
					if (subText.Length > 2)
						Int32.TryParse(subText.Substring(0,subText.Length-2),out statValue);
				}
			}
		}
		return statValue;
	}
	/// <summary>
	/// Returns 0 when masteryInc is 0. Award cards: maxMastery 20 and masteryInc 5 give 5. Other
	/// cards: subtext "10%", maxMastery 30 and inc 5 give (30-10)/5+1 = 5.
	/// </summary>
	public int MaxMasteryLevel()
	{
		if (masteryInc != 0)
		{
			if (actionType == "awardPrimary" || actionType == "awardSecondary")
			{
				return (maxMastery / masteryInc) + 1;
			}
			else
			{
				int statValue = GetSubTextStatValue();
				
				return ((maxMastery - statValue) / masteryInc) + 1;
			}
		}
		return 0;
	}
}
