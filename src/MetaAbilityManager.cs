/*
 * Loads the ability card definitions from server data and registers them with the card definition
 * manager, together with instancing, title, body and filter callbacks. It then tracks which of the
 * player's cards are equipped, rejected or locked. RegisterCards rebuilds these lists and then
 * calls IndexEquippedCards, which gives each equipped definition a HUD slot that FlashCard and
 * PulseCard use later. During play, ModifyStat and the damage-string methods scan the equipped
 * cards and raise their numbers by mastery through GetMasterySubstitutionValues. They then
 * evaluate each entry's condition and apply or defer its amount. Definitions are shared objects:
 * this class changes their pulsing, hudSkillIdx and conditionA in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MetaAbilityManager : MonoSingletonAuto<MetaAbilityManager>
{
	/// <summary>
	/// Every definition from the loaded JSON; stays null until LoadData's callback succeeds.
	/// </summary>
	private List<AbilityCardDefinition> abilityCardDefs;
	/// <summary>
	/// Equipped cards are de-duplicated by internalID.
	/// </summary>
	List<MetaCard> equippedAbilityCards = new List<MetaCard>();
	List<MetaCard> rejectedAbilityCards = new List<MetaCard>();
	List<MetaCard> lockedAbilityCards = new List<MetaCard>();
	/// <summary>
	/// Kept in step with equippedAbilityCards by Equip and DeEquip. An entry can be null when a
	/// card's external ID has no ability definition.
	/// </summary>
	List<AbilityCardDefinition> equippedAbilityCardDefs = new List<AbilityCardDefinition>();
    private int equippedWeaponSkill;
    static Dictionary<string, int> s_ModyfyStatMap;
    static Dictionary<string, int> s_ModifySplashMap;

    public void Start()
    {
    }

	public void Awake()
	{
	}

	public IEnumerable<AbilityCardDefinition> AbilityCardDefs()
	{
		return abilityCardDefs;
	}

	/// <summary>
	/// The callback returns false when deserialising or any registration throws. In that case
	/// validation is skipped and the remaining registrations are not made. It returns true after
	/// validation.
	/// </summary>
	public void LoadData()
	{
        // Get the data from the webserver
        MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistAbilityCards.JSON", (data) =>
        {
            try
            {
                abilityCardDefs = ZalleLix.ToObject<List<AbilityCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
                // Each created AbilityCard instance passes through OnAbilityCardInstanced, which
                // reads an amount from its initialiser.
                MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardDefinitions(Enumerable.Cast<CardDefinition>(abilityCardDefs), typeof(AbilityCardDefinition), typeof(AbilityCard), OnAbilityCardInstanced);

                MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardTitleTextMap(typeof(AbilityCard), GetAbilityCardTitleText);
                MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardBodyTextMap(typeof(AbilityCard), GetAbilityCardBodyText);
                MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardFilterPredicate(typeof(AbilityCard), AbilityCardFilterPredicate);
            }
            catch (Exception)
            {
                return false;
            }
            ValidateAbilityCards();
            return true;
        });
    }

	/// <summary>
	/// Changes definitions in place so ModifyStat can index conditionA with the same k as
	/// modifyStatA, and can treat an empty condition as always true.
	/// </summary>
	public void ValidateAbilityCards()
	{
		foreach(AbilityCardDefinition cardDef in abilityCardDefs)
		{
			if (cardDef.modifyStatA.Length != cardDef.modifyAmountA.Length)
			{
			}
			else if (cardDef.conditionA.Length == 0 && cardDef.modifyStatA.Length > 0)
			{
				cardDef.conditionA = new string[cardDef.modifyStatA.Length];
				for (int i = 0; i < cardDef.modifyStatA.Length; i++)
				{
					cardDef.conditionA[i] = String.Empty;
				}
			}
			else if (cardDef.conditionA.Length != cardDef.modifyAmountA.Length)
			{
			}
			for (int i = 0; i < cardDef.conditionA.Length; i++)
			{
				// A "*" condition is treated the same as no condition.
				if (cardDef.conditionA[i] == "*")
				{
					cardDef.conditionA[i] = String.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Reads the initialiser as text of the form "prefix:number"; "x:15" sets the amount to 15.
	/// With no colon or more than one colon, or a number that does not parse, the amount is set to
	/// 0. A null initialiser leaves the card's amount untouched.
	/// </summary>
	private MetaCard OnAbilityCardInstanced(CardDefinition d, MetaCard c, object initialiser)
	{
		MetaCard card = c;

		// now look at the initialiser for any additional info
		String valueString = (string)initialiser;
		if (valueString != null)
		{
			string [] strings = valueString.Split(new char[] { ':' });
			int value = 0;

			if (strings.Length == 2)
			{
				Int32.TryParse(strings[1], out value);
			}

			MetaCardExtensions.SetAbilityCardAmount(card, value);
		}

		return card;
	}

	/// <summary>
	/// Expects friendlyID to end in "_" plus the level. For "abc_2" at level 2 the base is "abc",
	/// and the lookup key is "CTITLE_abc".
	/// </summary>
	string GetAbilityCardTitleText(MetaCard card)
	{
		AbilityCardDefinition cardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(card.externalID, typeof(AbilityCardDefinition)) as AbilityCardDefinition;
		if (cardDef == null) return String.Empty;
		
		int index = cardDef.friendlyID.LastIndexOf("_" + cardDef.level.ToString());
		string friendlyBaseID = cardDef.friendlyID.Substring(0, index);
		string cardName = TextManager.Msg("CTITLE_" + friendlyBaseID); 
		return cardName;
	}

	/// <summary>
	/// Fills the localised body template. Award cards with a known weapon get &lt;CLIP&gt; and
	/// &lt;DAMAGE&gt;. All other cards get &lt;VALUE&gt;, taken in order from the mastery-upgraded
	/// subtext, then the raw subtext, then level times the percentage step.
	/// </summary>
	string GetAbilityCardBodyText(MetaCard card)
	{
		AbilityCardDefinition cardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(card.externalID, typeof(AbilityCardDefinition)) as AbilityCardDefinition;
		if (cardDef == null) return String.Empty;

		int statValue = 0;
		int newStatValue = 0;
		GetMasterySubstitutionValues(card, cardDef, out statValue, out newStatValue);

		int index = cardDef.friendlyID.LastIndexOf("_" + cardDef.level.ToString());
		string friendlyBaseID = cardDef.friendlyID.Substring(0, index);
		string cardDescription = TextManager.Msg("CBODY_" + friendlyBaseID);
		// A leading apostrophe in the localised text is dropped before substitution.
		if (cardDescription.StartsWith("'"))
		{
			cardDescription = cardDescription.Substring(1);
		}
 
		if (cardDef.actionType == "awardPrimary" || cardDef.actionType == "awardSecondary")
		{
			if (cardDef.awardExIDs.Length > 0)
			{
				int externalID = cardDef.awardExIDs[0];
				WeaponDatabase.WeaponDBItem dbItem = WeaponDatabase.GetWeaponByID(externalID);
				if (dbItem != null)
				{
					int clipSize = dbItem.clipCapacity;
					float damage = dbItem.bulletAttack;
					damage *= MonoSingletonAuto<MetaWeaponManager>.Instance.GetAbilityWeaponDamageMultiplier();

					int masteryBonus = GetMasteryBoost(card);
					if (masteryBonus > 0)
					{
						// The mastery boost is a percentage. With bulletAttack 40, multiplier 1
						// and boost 10, damage becomes 40 × 110/100 = 44.
						damage *= (((float)masteryBonus) + 100.0f) / 100.0f;
					}

					cardDescription = cardDescription.Replace("<CLIP>", clipSize.ToString());
					if (dbItem.blastCount > 1)
						return cardDescription.Replace("<DAMAGE>", ((int)damage/dbItem.blastCount).ToString() + " x " + dbItem.blastCount);
					return cardDescription.Replace("<DAMAGE>", ((int)damage).ToString());
				}
			}
		}

		// A positive newStatValue only exists when mastery is above 1 and the subtext holds a
		// positive number. Replacing that number keeps any suffix, so "10%" becomes "20%".
		if (newStatValue > 0)
		{
			string subtextValue = cardDef.subText.Replace(statValue.ToString(), newStatValue.ToString());
			return cardDescription.Replace("<VALUE>", subtextValue);
		}
		else if (cardDef.subText != String.Empty)
		{
			return cardDescription.Replace("<VALUE>", cardDef.subText);
		}
		else
		{
			return cardDescription.Replace("<VALUE>", (cardDef.level * AttributePercentageStep(cardDef.actionType)).ToString());
		}
	}
	
	/// <summary>
	/// The card's value maps to a mastery tier of (value+5)/5: values 0–4 give tier 1 and no boost,
	/// 5–9 give tier 2. For a value of 12, tier 3 with masteryInc 5 gives 10, capped at maxMastery.
	/// </summary>
	public int GetMasteryBoost(MetaCard card)
	{
		AbilityCardDefinition cardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(card.externalID, typeof(AbilityCardDefinition)) as AbilityCardDefinition;
		if (cardDef == null) return 0;
		int mastery = (card.GetValue() + 5) / 5;
		if (mastery > 1)
		{
			int boost = cardDef.masteryInc * (mastery-1);
			return Mathf.Min(cardDef.maxMastery,boost);
		}
		return 0;
	}

	/// <summary>
	/// Both outputs stay 0 at tier 1 or when the subtext has no positive number. Callers use
	/// statValue &gt; 0 to decide whether to substitute.
	/// </summary>
	void GetMasterySubstitutionValues(MetaCard card, AbilityCardDefinition cardDef, out int statValue, out int newStatValue)
	{
		statValue = 0;
		newStatValue = 0;
		if (cardDef == null) return;

		int mastery = (card.GetValue() + 5) / 5;
		if (mastery > 1)
		{
			statValue = cardDef.GetSubTextStatValue();
			if (statValue > 0)
			{
				// Example: subtext "10%", masteryInc 5, card value 12 gives tier 3, so 10 + 5×2 =
				// 20, and then the cap applies.
				newStatValue = statValue + (cardDef.masteryInc * (mastery-1));
				if (cardDef.masteryInc > 0)
				{
					newStatValue = Mathf.Min(newStatValue,cardDef.maxMastery);
				}
				else 
				{
					// A zero or negative increment clamps from below, so maxMastery acts as a
					// floor for decreasing stats.
					newStatValue = Mathf.Max(newStatValue,cardDef.maxMastery);
				}
			}
		}

	}

	/// <summary>
	/// Rebuilds all three lists from scratch. Selected IDs that are valid are equipped first.
	/// Rejected IDs are recorded next. Finally, a selected card is also recorded as locked when its
	/// definition's external ID matches that of any card in the locked list. HUD slots are assigned
	/// last.
	/// </summary>
	public void RegisterCards(IList<MetaID> selectedCards, IList<MetaID> rejectedCards, IList<MetaID> lockedCards)
	{
		ClearCards();

		if (selectedCards != null)
		{
			foreach(MetaID id in selectedCards)
			{
				if (id.Valid())
				{
					EquipAbilityCard(id);
				}
			}
		}

		if (rejectedCards != null)
		{
			foreach(MetaID id in rejectedCards)
			{
				if (id.Valid())
				{
					RegisterRejectedCard(id);
				}
			}
		}

        // External IDs are compared, so a locked entry matches any selected card of the same
        // definition, even when the internal IDs differ.
        List<int> lockedIDs = new List<int>();
		if (lockedCards != null)
		{
			foreach(MetaID id in lockedCards)
			{
				if (id == String.Empty)
					continue;
				
				MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.FindCard(id);
                if (card != null)
                    lockedIDs.Add(card.externalID);
			}
		}
		if (selectedCards != null)
		{
			foreach(MetaID id in selectedCards)
			{
				MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.FindCard(id);
				if (card != null)
				{
	                CardDefinition def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(card.externalID);
	                if (def != null)
	                {
	                    if (lockedIDs.FindIndex( delegate(int x) { return x == def.externalID; }) != -1)
	                    {
							RegisterLockedCard(id);
	                    }
	                }
				}
			}
		}

		// Run after all equips so HUD slot indices reflect the final equipped order.
		IndexEquippedCards();
	}

	public void RegisterRejectedCard(MetaID internalID)
	{
		MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.CardFromID(internalID);
		if (card != null)
		{
			rejectedAbilityCards.Add(card);
		}
	}

	public void RegisterLockedCard(MetaID internalID)
	{
		MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.CardFromID(internalID);
		if (card != null)
		{
			lockedAbilityCards.Add(card);
		}
	}
	
	public void ClearCards()
	{
		rejectedAbilityCards.Clear();
		lockedAbilityCards.Clear();
		equippedAbilityCards.Clear();
		equippedAbilityCardDefs.Clear();
	}

	public bool EquipAbilityCard(MetaID internalID)
	{
		MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.CardFromID(internalID);
		return EquipAbilityCard (card);
	}
	
	public bool DeEquipAbilityCard(MetaID internalID)
	{
		MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.CardFromID(internalID);
		return DeEquipAbilityCard (card);
	}
	/// <summary>
	/// Adding a card whose internalID is already equipped does nothing. The method returns true in
	/// both cases.
	/// </summary>
	public bool EquipAbilityCard(MetaCard card)
	{
		// check if it already exists
		if (equippedAbilityCards.Find(x=>x.internalID == card.internalID) == null)
		{
			equippedAbilityCards.Add(card);
			equippedAbilityCardDefs.Add(MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(card.externalID, typeof(AbilityCardDefinition)) as AbilityCardDefinition);
		}
		return true;
	}
	
	/// <summary>
	/// Matches by internalID, but removes the card and its looked-up definition by list equality.
	/// Returns true whether or not anything was removed.
	/// </summary>
	public bool DeEquipAbilityCard(MetaCard card)
	{
		// check if it already exists
		if (equippedAbilityCards.Find(x=>x.internalID == card.internalID) != null)
		{
			equippedAbilityCards.Remove(card);
			AbilityCardDefinition abilityDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(card.externalID, typeof(AbilityCardDefinition)) as AbilityCardDefinition;
			equippedAbilityCardDefs.Remove(abilityDef);
		}
		return true;
	}

	public bool AbilityCardEquipped(MetaCard card)
	{
		// check if it already exists
		return (equippedAbilityCards.Find(x=>x.internalID == card.internalID) != null);
	}
	
	public void DeEquipAbilityCards()
	{
		equippedAbilityCards.Clear();
		equippedAbilityCardDefs.Clear();
	}

	/// <summary>
	/// Numbers non-null definitions consecutively from 0 and skips nulls. With three equipped and
	/// the middle definition null, the slots are 0 and 1. Each HUD button gets its definition's
	/// friendlyID, and any persistent pulse is cleared.
	/// </summary>
	public void IndexEquippedCards()
	{
		int i = 0;
		foreach (AbilityCardDefinition abilityDef in equippedAbilityCardDefs)
		{
			if (abilityDef != null)
			{
				abilityDef.pulsing = false;
				abilityDef.hudSkillIdx = i++;
				HUD_3DSkillButton.Instance.SetFriendlyID(abilityDef.hudSkillIdx, abilityDef.friendlyID);
			}
		}
	}


	public IEnumerable<AbilityCardDefinition> EquippedAbilityCardDefs()
	{
		return equippedAbilityCardDefs;
	}

	public IEnumerable<MetaCard> EquippedAbilityCards()
	{
		return equippedAbilityCards;
	}

	public IEnumerable<string> EquippedAbilityFriendlyIDs()
	{
		List<string> ids = new List<string>();
		foreach (AbilityCardDefinition abilityDef in equippedAbilityCardDefs)
		{
			ids.Add(abilityDef.friendlyID);
		}
		return ids;
	}

	public IEnumerable<string> EquippedWeaponAbilityFriendlyIDs()
	{
		List<string> ids = new List<string>();
		foreach (AbilityCardDefinition abilityDef in equippedAbilityCardDefs)
		{
			if (abilityDef.awardExIDs.Length > 0)
			{
				ids.Add(abilityDef.friendlyID);
			}
		}
		return ids;
	}

	public IEnumerable<string> RejectedAbilityFriendlyIDs()
	{
		List<string> ids = new List<string>();
		foreach (MetaCard card in rejectedAbilityCards)
		{
			ids.Add(MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(card.externalID));
		}
		return ids;
	}

	public IEnumerable<string> LockedAbilityFriendlyIDs()
	{
		List<string> ids = new List<string>();
		foreach (MetaCard card in lockedAbilityCards)
		{
			ids.Add(MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(card.externalID));
		}
		return ids;
	}

	/// <summary>
	/// Flashes every equipped definition with this external ID; FlashCard skips any that are
	/// pulsing persistently.
	/// </summary>
	public void FlashCard(int externalID)
	{
		foreach (AbilityCardDefinition abilityDef in equippedAbilityCardDefs)
		{
			if (abilityDef.externalID == externalID)
			{
				abilityDef.FlashCard();
			}
		}
	}

	/// <summary>
	/// Two cards count as matching only when both resolve to ability definitions and share the same
	/// actionType.
	/// </summary>
	private bool AbilityCardFilterPredicate(MetaCard cardA, MetaCard cardB)
	{
		AbilityCardDefinition abilityCard1 = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(cardA.externalID, typeof(AbilityCardDefinition)) as AbilityCardDefinition;
		AbilityCardDefinition abilityCard2 = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(cardB.externalID, typeof(AbilityCardDefinition)) as AbilityCardDefinition;

		if (abilityCard1 == null || abilityCard2 == null) return false;
		return (abilityCard1.actionType == abilityCard2.actionType);
	}

	private class AbilityCardActionPair
	{
		public Func<MetaCard, AbilityCardDefinition, bool> applyAction;
		public Func<MetaCard, AbilityCardDefinition, bool> removeAction;

		private AbilityCardActionPair() { }

		public AbilityCardActionPair(Func<MetaCard, AbilityCardDefinition, bool> apply, Func<MetaCard, AbilityCardDefinition, bool> remove)
		{
			applyAction = apply;
			removeAction = remove;
		}
	}

	/// <summary>
	/// Returns the same 10 for every attribute, so a level 3 card with empty subtext shows 30.
	/// </summary>
	float AttributePercentageStep(String boostAttribute)
	{
		return 10.0f;
	}
	
	public bool EquipSecondaryWeaponSkillFromWeaponID(int externalID)
	{
		int weaponSkill = 0;
		equippedWeaponSkill = weaponSkill;
		return weaponSkill > 0;
	}
	
	public void DeEquipSecondaryWeaponSkill()
	{
		equippedWeaponSkill = 0;
	}
	
	public int EquippedWeaponSkill()
	{
		return equippedWeaponSkill;
	}
	
	/// <summary>
	/// Only boostStat and dropStat cards apply. For each of their entries whose stat name matches,
	/// whose amount is non-empty and whose condition holds, the amount is applied to value in
	/// equipped order. Three amount forms exist: "#50" replaces value with 50, "20%" multiplies by
	/// 1.2, and a plain "-30" adds -30. Starting from 100, "20%" then "-30" gives 90. The result is
	/// floored at 0.
	/// </summary>
	public float ModifyStat(float value, String StatName, bool flashCard = true, DamageHandler damageHandler = null, DamageHandlerCarrier[] carriers = null)
	{
		foreach (MetaCard card in equippedAbilityCards)
		{
			// Takes the first equipped definition with the card's external ID, so two copies of
			// one definition use the same data.
			AbilityCardDefinition abilityDef = equippedAbilityCardDefs.Find(x=>x != null && x.externalID == card.externalID);
			if (abilityDef != null && card != null)
			{	
				if (abilityDef.actionType == "boostStat" || abilityDef.actionType == "dropStat")
				{
					for (int k = 0; k < abilityDef.modifyStatA.Length; k++) 
					{
						if (abilityDef.modifyStatA[k] == StatName && abilityDef.modifyAmountA[k] != String.Empty)
						{	
							int statValue = 0;
							int newStatValue = 0;

							GetMasterySubstitutionValues(card, abilityDef, out statValue, out newStatValue);

							// Mastery rewrites the condition's number as well, for example a
							// threshold of 10 becoming 20.
							string condition = abilityDef.conditionA[k];
							if (condition != String.Empty && statValue > 0)
							{
								condition = abilityDef.conditionA[k].Replace(statValue.ToString(), newStatValue.ToString());
							}
							// Random conditions are rolled fresh on every call, so repeated
							// queries of one stat can differ.
							if (condition == String.Empty || CheckModifyStatCondition(condition))
							{
								if (flashCard)
								{
									// For armour and health stats the HUD is not flashed. When
									// value is positive, damage is instead credited to this card's
									// external ID on the handler and on each carrier's handler.
									if (StatName == "PlayerArmour" || StatName == "EnemyArmour" || StatName == "EnemyHealth")
									{
										if (value > 0.0f)
										{
											if (damageHandler != null && value > 0.0f)
											{
												damageHandler.AddDamageToExternalID("base", card.externalID, false);
											}
											if (carriers != null)
											{
												foreach(DamageHandlerCarrier c in carriers)
												{
													c.damageHandler.AddDamageToExternalID("base", card.externalID, false);
												}
											}
										}
									}
									else
										abilityDef.FlashCard();
								}
								
								string strValue = abilityDef.modifyAmountA[k];
								if (strValue != String.Empty && statValue > 0)
								{
									strValue = abilityDef.modifyAmountA[k].Replace(statValue.ToString(), newStatValue.ToString());
								}
								if (strValue.StartsWith("#"))
								{
									float singleValue = 0.0f;
									if (float.TryParse(strValue.Substring(1,strValue.Length - 1), out singleValue))
									{
										value = singleValue;
									}
								}
								else if (strValue.EndsWith("%"))
								{
									float increment = 0.0f;
									if (float.TryParse(strValue.Substring(0,strValue.Length - 1), out increment))
									{
										value *= ((100f + increment) / 100.0f);
									}
								}
								else
								{
									float scalar = 0.0f;
									if (float.TryParse(strValue, out scalar))
									{
										value += scalar;
									}
								}
							}
						}
					}
				}
			}
		}
		
		// A negative total, such as from dropStat cards, becomes 0.
		return Mathf.Max(0f, value);
	}

	public string ModifySplashDamageString(string damageString, SplashDamage splash)
	{
		damageString = ModifyDamageString(damageString, "SplashAttack", splash);
		return damageString;
	}

	public string ModifyEnemyDamageString(string damageString, WeaponProjectile wproj)
	{
		damageString = ModifyDamageString(damageString, "EnemyAttack", wproj);
		return damageString;
	}

	public string ModifyPlayerDamageString(string damageString, WeaponProjectile wproj)
	{
		damageString = ModifyDamageString(damageString, "WeaponDamage", wproj);
		return damageString;
	}

	/// <summary>
	/// Only entries that target modifyType and have a condition containing "isVehicle" apply, and
	/// only when the splash hit a vehicle. The first such entry with a non-empty amount is
	/// appended, and the method returns at once, so later entries and cards are ignored.
	/// </summary>
	private string ModifyDamageString(string damageString, string modifyType, SplashDamage splash)
	{
		foreach (MetaCard card in equippedAbilityCards)
		{
			AbilityCardDefinition abilityDef = equippedAbilityCardDefs.Find(x=>x != null && x.externalID == card.externalID);
			if (abilityDef != null)
			{	
				if (abilityDef.actionType == "boostStat" || abilityDef.actionType == "dropStat")
				{
					for (int k = 0; k < abilityDef.modifyStatA.Length; k++) 
					{
						if (abilityDef.modifyStatA[k] == modifyType && abilityDef.conditionA[k] != String.Empty)
						{	
							int idx = abilityDef.conditionA[k].IndexOf("isVehicle");
							if (idx >= 0 && splash.isVehicle)
							{
								abilityDef.FlashCard();
								
								if (abilityDef.modifyAmountA[k] != String.Empty)
								{
									int statValue = 0;
									int newStatValue = 0;
									GetMasterySubstitutionValues(card, abilityDef, out statValue, out newStatValue);

									string modifyAmountA = abilityDef.modifyAmountA[k];
									if (statValue > 0)
									{
										modifyAmountA = modifyAmountA.Replace(statValue.ToString(), newStatValue.ToString());
									}
									damageString = damageString + " " + modifyAmountA;
	
									string[] array1 = modifyAmountA.Split(new char[] { ' ' });
									foreach (string s in array1)
									{
										// Each space-separated token is credited under the text
										// before its first '%', '#', '=' or '_'. The token
										// "Attack%20" gives "Attack"; a token with none of these
										// characters is not credited.
										string [] array2 = s.Split(new char[] { '%','#','=','_' });
										if (array2.Length >= 2)
										{
											splash.attackHandler.AddDamageToExternalID(array2[0], abilityDef.externalID, false);
										}
									}
									
									return damageString;
								}
							}
						}
					}
				}
			}
		}
		return damageString;
	}

	/// <summary>
	/// Unlike the splash version, this checks every entry of every equipped card and appends each
	/// applicable amount. wproj is read immediately, so it must not be null.
	/// </summary>
	private string ModifyDamageString(string damageString, string modifyType, WeaponProjectile wproj)
	{
		DamageHandler damageHandler = wproj.attackDamageHandler;
		foreach (MetaCard card in equippedAbilityCards)
		{
			AbilityCardDefinition abilityDef = equippedAbilityCardDefs.Find(x=>x != null && x.externalID == card.externalID);
			if (abilityDef != null)
			{
				if (abilityDef.actionType == "boostStat" || abilityDef.actionType == "dropStat")
				{
					for (int k = 0; k < abilityDef.modifyStatA.Length; k++) 
					{
						if (abilityDef.modifyStatA[k] == modifyType)
						{	
							int statValue = 0;
							int newStatValue = 0;
							GetMasterySubstitutionValues(card, abilityDef, out statValue, out newStatValue);

							bool doIt = true;
							if (abilityDef.conditionA[k] != String.Empty)
							{
								string condition = abilityDef.conditionA[k];
								string modifyAmountA = abilityDef.modifyAmountA[k];
								if (statValue > 0)
								{
									condition = abilityDef.conditionA[k].Replace(statValue.ToString(), newStatValue.ToString());
									modifyAmountA = abilityDef.modifyAmountA[k].Replace(statValue.ToString(), newStatValue.ToString());
								}
								// When the condition fails now, it is not dropped. It is scanned
								// for condition type names, and each match is registered with the
								// damage handler, carrying the mastery-adjusted amount, to be
								// judged later. The amount is not appended now.
								if (CheckAbilityCondition(condition, wproj))
								{
									doIt = true;
								}
								else
								{
									doIt = false;
									
									IList<string> names = EnumHelper.EnumNames(typeof(DamageHandler.ConditionType));
									foreach(string name in names)
									{
										if (name == "None")
											continue;
										
										int idx = condition.IndexOf(name);
										if (idx >= 0)
										{
											// The two characters after the type name select the
											// comparison, and the number after them is the
											// threshold. A type name followed by ">%50" registers
											// GreatherThan with 50. Any other operator registers
											// nothing.
											string rest = condition.Substring(idx+name.Length);
											DamageHandler.ConditionComparison dhComparison = DamageHandler.ConditionComparison.None;
											if (rest.StartsWith(">%"))
											{
												dhComparison = DamageHandler.ConditionComparison.GreatherThan;
											}
											else if (rest.StartsWith("<%"))
											{
												dhComparison = DamageHandler.ConditionComparison.LessThan;
											}
											else if (rest.StartsWith("=%"))
											{
												dhComparison = DamageHandler.ConditionComparison.Equals;
											}
											else if (rest.StartsWith("//"))
											{
												dhComparison = DamageHandler.ConditionComparison.Modulus;
											}
											if (dhComparison != DamageHandler.ConditionComparison.None)
											{
												float val = 0.0f;
												if (float.TryParse(rest.Substring(2), out val))
												{
													if (damageHandler != null)
														damageHandler.AddCondition((DamageHandler.ConditionType)EnumHelper.EnumIntValue(typeof(DamageHandler.ConditionType), name), dhComparison, val, modifyAmountA, abilityDef.externalID);
												}
											}
										}
									}
								}
							}
							if (doIt && abilityDef.modifyAmountA[k] != String.Empty)
							{
								// The amount is recomputed here because the substituted copy above
								// only exists inside the condition branch.
								string modifyAmountA = statValue > 0 ? abilityDef.modifyAmountA[k].Replace(statValue.ToString(), newStatValue.ToString()) : abilityDef.modifyAmountA[k];
								damageString = damageString + " " + modifyAmountA;

								string[] array1 = modifyAmountA.Split(new char[] { ' ' });
								foreach (string s in array1)
								{
									string [] array2 = s.Split(new char[] { '%','#','=','_' });
									if (array2.Length >= 2)
									{
										if (damageHandler != null)
											damageHandler.AddDamageToExternalID(array2[0], abilityDef.externalID, false);
									}
								}
							}
						}
					}
				}
			}
		}
		return damageString;
	}


	/// <summary>
	/// A condition has a marker, a two-character operator ("&lt;%", "&gt;%" or "==") and a number.
	/// "HP&lt;%30" is true while the player's health percent is below 30. "Rand&lt;%25" is true on
	/// roughly a quarter of calls. Only these two markers are recognised; anything else is false.
	/// </summary>
	private bool CheckModifyStatCondition(string condition)
	{
		// Check HP condition
		bool res = false;
		int idx = condition.IndexOf("HP");
		if (idx >= 0)
		{
			string rest = condition.Substring(idx+"HP".Length);
			float val = 0.0f;
			if (float.TryParse(rest.Substring(2), out val))
			{
				float playerHealth = EnemyManager.GetMainPlayerHealthPercent();
				rest = rest.Substring(0,2);
				switch(rest)
				{
				case "<%":
					res = (playerHealth < val);
					break;
				case ">%":
					res = (playerHealth > val);
					break;
				case "==":
					res = (playerHealth == val);
					break;
				}
			}

			// Once "HP" appears, the method returns here, so a "Rand" test in the same condition
			// is never evaluated.
			return res;
		}

		idx = condition.IndexOf("Rand");
		if (idx >= 0)
		{
			string rest = condition.Substring(idx+"Rand".Length);
			float val = 0.0f;
			if (float.TryParse(rest.Substring(2), out val))
			{
				float rndValue = UnityEngine.Random.Range(0f,100f);
				rest = rest.Substring(0,2);
				switch(rest)
				{
				case "<%":
                    res = rndValue < val;
					break;
				case ">%":
					res = rndValue > val;
					break;
				case "==":
					res = rndValue == val;
					break;
                }
			}
		}
        return res;
	}

	/// <summary>
	/// Tests the markers in a fixed order, and the first one that matches returns true. Each takes
	/// everything after its "=" to the end of the string as the value to compare.
	/// </summary>
	private bool CheckAbilityCondition(string condition, WeaponProjectile wproj)
	{
		int idx = condition.IndexOf("EnemyWeap=");
		if (idx >= 0)
		{
			string weaponInfo = condition.Substring(idx+"EnemyWeap=".Length);
			if (wproj != null && wproj.WeaponDBInstance != null)
			{
				string weapInfo = wproj.WeaponDBInstance.type.ToString();
				if (weaponInfo == weapInfo)
					return true;
			}
		}

		idx = condition.IndexOf("Weapon=");
		if (idx >= 0)
		{
			// This comparison ignores case, and the weapon type "assaultrifle" is treated as
			// "automatic".
			string weaponInfo = condition.Substring(idx+"Weapon=".Length).ToLower();
			if (wproj.WeaponDBInstance != null)
			{
				string weapInfo = wproj.WeaponDBInstance.type.ToString().ToLower();

				if (weapInfo == "assaultrifle")
					weapInfo = "automatic";

				if (weapInfo == weaponInfo)
					return true;
			}
		}

		idx = condition.IndexOf("Enemy=");
		if (idx >= 0)
		{
			string enemyInfo = condition.Substring(idx+"Enemy=".Length);
			if (wproj != null)
			{
				Transform trans = wproj.transform;
				CharController ctrl = null;
				// Walks up from the projectile to the nearest CharController. The condition passes
				// only if that controller is an enemy whose damage receive string contains the
				// value followed by "_ON".
				while (trans != null && ctrl == null)
				{
					ctrl = trans.GetComponent<CharController>();
                    trans = trans.parent;
                }
				if (ctrl != null)
				{
					EnemyBaseController enemyCtrl = ctrl as EnemyBaseController;
					if (enemyCtrl != null)
					{
						if (enemyCtrl.damageReceiveString.Contains(enemyInfo + "_ON"))
							return true;
					}
				}
            }
		}

		return false;
	}
}
