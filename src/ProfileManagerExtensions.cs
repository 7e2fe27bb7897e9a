/*
 * Extension methods on ProfileManager that query the player's cards and the PvP opponent list.
 * Typed lookups filter the profile's cards by exact card type. Weapon-base helpers compare owned
 * jigsaw pieces with a definition's per-rarity thresholds. Body helpers turn a character card's
 * Data list of part IDs into part external IDs or a body type, and use configured fallbacks when
 * any link in that chain is missing. PvP helpers look up PvpBases by profile ID and parse
 * "name:count" reward strings.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public static class ProfileManagerExtensions
{
    /// <summary>
    /// Matches on exact CardType equality, so cards of a subclass of T are left out. Reads the
    /// cards from the ProfileManager singleton and returns a new array, empty when nothing matches.
    /// </summary>
    public static MetaCard[] Cards<T>(this ProfileManager mgr) where T : CardTypeBase
    {
        return MonoSingletonAuto<ProfileManager>.Instance.GetCards().Where(x => (x.CardType() == typeof(T))).Select(x => x).ToArray();
    }

    /// <summary>
    /// Each wrapper from here through PVPStageCards is Cards&lt;T&gt; applied to one card type.
    /// </summary>
    public static MetaCard[] AbilityCards(this ProfileManager mgr)
    {
        return Cards<AbilityCard>(mgr);
    }
    
    public static MetaCard[] CharacterCards(this ProfileManager mgr)
    {
        return Cards<CharacterCard>(mgr);
    }

    public static MetaCard[] CharacterPartCards(this ProfileManager mgr)
    {
        return Cards<CharacterPartCard>(mgr);
    }

    public static MetaCard[] AccessCards(this ProfileManager mgr)
    {
        return Cards<AccessCard>(mgr);
    }

    public static MetaCard[] GachaCards(this ProfileManager mgr)
    {
        return Cards<GachaCard>(mgr);
    }

    public static MetaCard[] WeaponBaseCards(this ProfileManager mgr)
    {
        return Cards<WeaponBaseCard>(mgr);
    }

    public static MetaCard[] WeaponBasePartCards(this ProfileManager mgr)
    {
        return Cards<WeaponBasePartCard>(mgr);
    }

    public static MetaCard[] PropertyCards(this ProfileManager mgr)
    {
        return Cards<PropertyCard>(mgr);
    }

    public static MetaCard[] CommodityCards(this ProfileManager mgr)
    {
        return Cards<CommodityCard>(mgr);
    }

    public static MetaCard[] PVPDefenderCards(this ProfileManager mgr)
    {
        return Cards<PVPDefenderCard>(mgr);
    }

    public static MetaCard[] PVPStageCards(this ProfileManager mgr)
    {
        return Cards<PVPStageCard>(mgr);
    }

    /// <summary>
    /// Returns the first card whose internalID equals id, or null when the profile holds no such
    /// card.
    /// </summary>
    public static MetaCard CardFromID(this ProfileManager mgr, MetaID id)
    {
        var card = MonoSingletonAuto<ProfileManager>.Instance.GetCards().Where(x => (x.internalID == id)).Select(x => x).FirstOrDefault();
        return card;
    }

    /// <summary>
    /// Returns a new empty array on every call, whatever the profile holds.
    /// </summary>
    public static MetaCard[] RewardedCards(this ProfileManager mgr)
    {
        return new MetaCard[0];
    }
    /// <summary>
    /// Converts the friendly ID to an external ID and reports whether any owned card has that
    /// external ID. Ownership is therefore checked per definition, not per card instance.
    /// </summary>
    public static bool HasCard(this ProfileManager mgr, string friendlyID)
    {
        int externalID = MonoSingletonAuto<CardDefinitionManager>.Instance.FriendlyIDToExternalID(friendlyID);
        return (MonoSingletonAuto<ProfileManager>.Instance.GetCards().Find(x => (x.externalID == externalID)) != null);
    }

    /// <summary>
    /// Maps each ID in a weapon base card's Data to its friendly ID. Returns an empty array when
    /// the card is missing, is not exactly a WeaponBaseCard, or has null Data. IDs whose lookup
    /// returns an empty string are dropped, so the result can be shorter than Data.
    /// </summary>
    public static string[] WeaponParts(this ProfileManager mgr, MetaID weaponCardID)
    {
        MetaCard metaCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard(weaponCardID);

        if (metaCard == null) return new string[0];
        if (metaCard.CardType() != typeof(WeaponBaseCard)) return new string[0];
        if (metaCard.Data == null) return new string[0];

        List<string> readableCardDatas = new List<string>();
        foreach (string data in metaCard.Data)
        {
            string f = MonoSingletonAuto<CardDefinitionManager>.Instance.InternalIDToFriendlyID(data);
            if (f != string.Empty)
            {
                readableCardDatas.Add(f);
            }
        }

        return readableCardDatas.ToArray();
    }

    /// <summary>
    /// Returns 0 when the owned jigsaw pieces for wepType reach the threshold for the given rarity,
    /// and otherwise the number still needed. It returns 999 when no definition with friendly ID
    /// wepType + "Base" and type wepType exists, or when the rarity has no threshold. Example: with
    /// partsPerRarity {5, 10, 20}, "Rare" maps to index 2 and needs 20, so 12 pieces returns 8.
    /// </summary>
    public static int HasCompleteBaseWeapon(this ProfileManager mgr, string wepType, string rarity)
    {
        var def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyIDType(wepType + "Base", typeof(WeaponBaseCardDefinition)) as WeaponBaseCardDefinition;
        if (def != null && def.type == wepType)
        {
            // A rarity name outside the five cases keeps 999 here. The length check below then
            // returns 999 for any threshold array shorter than that.
            int rarityIndex = 999;
            switch (rarity)
            {
                case "Common":
                    rarityIndex = 0;
                    break;
                case "Uncommon":
                    rarityIndex = 1;
                    break;
                case "Rare":
                    rarityIndex = 2;
                    break;
                case "Epic":
                    rarityIndex = 3;
                    break;
                case "Legendary":
                    rarityIndex = 4;
                    break;
            }

            if (def.partsPerRarity.Length <= rarityIndex) return 999;
            int pars = def.partsPerRarity[rarityIndex];

            // check...if we have more jigsaw pieces return true, else, return false
            if (MonoSingletonAuto<ProfileManager>.Instance.GetJigsawPiecesForType(wepType) >= pars)
            {
                return 0;
            }

            // Reads the piece count a second time. The result is positive because the check above
            // failed.
            return pars - MonoSingletonAuto<ProfileManager>.Instance.GetJigsawPiecesForType(wepType);
        }
        return 999;
    }

    /// <summary>
    /// The result is one more than the highest index whose threshold the piece count for def.type
    /// reaches, cast to CardRarity. Example: thresholds {5, 10, 20} with 12 pieces give 2. A
    /// missing definition, or no threshold reached, gives (CardRarity)0.
    /// </summary>
    public static CardRarity WeaponBaseRarity(this ProfileManager mgr, string weapType)
    {
        var def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyIDType(weapType + "Base", typeof(WeaponBaseCardDefinition)) as WeaponBaseCardDefinition;

        int rarity = 0;
        if (def != null)
        {
            int pieces = MonoSingletonAuto<ProfileManager>.Instance.GetJigsawPiecesForType(def.type);
            for (int p = 0; p < def.partsPerRarity.Length; p++)
            {
                if (def.partsPerRarity[p] <= pieces)
                {
                    rarity = p + 1;
                }
            }
        }

        return (CardRarity)rarity;
    }

    /// <summary>
    /// Finds the first threshold above currPieces and returns the size of that step, not the pieces
    /// still missing. nextRarity gets that index, and currLevelNeeded gets the threshold before it,
    /// or 0 at the first step. With {5, 10, 20}: currPieces 12 gives nextRarity 2, currLevelNeeded
    /// 10 and a return of 10; currPieces 3 gives 0, 0 and 5. When every threshold is met,
    /// nextRarity is the last index, currLevelNeeded is its threshold and the return is 0.
    /// </summary>
    public static int GetNeededForNextBaseWeapon(this ProfileManager mgr, int currPieces, string wepType, out int nextRarity, out int currLevelNeeded)
    {
        var def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyIDType(wepType + "Base", typeof(WeaponBaseCardDefinition)) as WeaponBaseCardDefinition;
        if (def != null && def.type == wepType)
        {
            for (int p = 0; p < def.partsPerRarity.Length; p++)
            {
                if (def.partsPerRarity[p] > currPieces)
                {
                    nextRarity = p;
                    if (p > 0)
                    {
                        currLevelNeeded = def.partsPerRarity[p - 1];
                        return def.partsPerRarity[p] - def.partsPerRarity[p - 1];
                    }
                    else
                    {
                        currLevelNeeded = 0;
                        return def.partsPerRarity[p];
                    }
                }
            }
            nextRarity = def.partsPerRarity.Length - 1;
            currLevelNeeded = def.partsPerRarity[nextRarity];
            return 0;
        }
        // Without a matching definition, both out values and the return value are 0.
        currLevelNeeded = 0;
        nextRarity = 0;
        return 0;
    }

	/// <summary>
	/// Works out the XP gained by the crew member card at index 0 from the profile delta; cash is
	/// always reported as 0. After a level-up, the total is the rest of the old level, plus every
	/// skipped level in full, plus the XP into the new level. Example: old level 2 at 30 XP of 100,
	/// level 3 needing 150, new level 4 at 20 XP gives 70 + 150 + 20 = 240. Without a level-up, the
	/// total is newXP - oldXP.
	/// </summary>
	public static void GetMissionAwardedCashAndXP(this ProfileManager mgr, out int cash, out int xpGained)
    {
    	// NOTE THIS!!!!! - this has been set up for offline missions rewards. Do not use for Prix or other missions!
    	// THIS IS A FULL PRODUCTION GRADE USE OF A DELTAPROFILE. DO NOT DELETE!

        cash = 0;
        // Both outputs stay 0 when the profile delta is null.
        xpGained = 0;

		Profile p = MonoSingletonAuto<ProfileManager>.Instance.DEPRECATEDGetProfileDelta();
    	if (p != null)
     	{
      		// cash
			cash = 0; // no idea how to get this from the delta			
			
			// XP - player plus all characters in the crew
			CharacterCard charCard = MonoSingletonAuto<ProfileManager>.Instance.DEPRECATEDCrewMemberCard(0);

			// level up
			int oldLevel;
			int newLevel;
			bool bLevelsGained = charCard.DEPRECATEDCharacterLevelChange(out oldLevel, out newLevel);

			// xp
			int oldXP;
			int newXP;			
			bool bGainedXP = charCard.DEPRECATEDCharacterXPChange(out oldXP, out newXP);
			if (bLevelsGained)
			{
				// two stages - what we needed to get to the next level completely
				// then - if we skipped any stages in between we add them on in increments

				// how much to fill out this current Level
				float xp = charCard.DEPRECATEDExpToNextLevel(oldLevel) - oldXP;

				// then from the next level up, to the one before our new level
				// add the xp we got for those stages in their entirety
				for (int i = oldLevel + 1; i < newLevel; i++)
				{
					// Adds the full requirement of each level strictly between the old and new
					// levels. Nothing is added when the two levels are consecutive.
					xp += charCard.DEPRECATEDExpToNextLevel(i);
				}

				// then how much we need to fill out the new level up
				xpGained = Mathf.RoundToInt(xp) + newXP;
			}
			// just got some xp (didn't level up)
			else if (bGainedXP)
			{
				xpGained = (newXP - oldXP);
			}
     	}      
    }

	/// <summary>
	/// Returns the body card with the given internal ID, followed by the cards its Data lists, in
	/// Data order. Returns null when the body card or any listed part is not in cards.
	/// </summary>
	static MetaCard[] SelectBodyCards(this ProfileManager mgr, MetaCard[] cards, MetaID bodyCardID)
	{
		List<MetaCard> selectedCards = new List<MetaCard>();
		int characterCardIndex = cards.FindIndex(0, x => x.internalID == bodyCardID);
		if (characterCardIndex == -1)
		{
			return null;
		}

		MetaCard characterCard = cards[characterCardIndex];
		selectedCards.Add(characterCard);
		foreach (string id in characterCard.Data)
		{
			int charPartCardIndex = cards.FindIndex(0, x => x.internalID == id);
			if (charPartCardIndex == -1)
			{
				return null;
			}
			selectedCards.Add(cards[charPartCardIndex]);
		}
		return selectedCards.ToArray();
	}

	/// <summary>
	/// Builds the list of part definition external IDs for a character taken from another profile's
	/// cards. When bodyCardID is given, the cards are first narrowed with SelectBodyCards; a null
	/// result there leaves no character to find. The first character base card and its
	/// CharacterCardDefinition are required. Every ID in its Data must then match a card whose
	/// definition is a CharacterPartCardDefinition. Any failure, including null cards, replaces the
	/// whole list with the configured fallback parts and logs an error.
	/// </summary>
	public static List<int> GetExternalProfileBodyParts(this ProfileManager mgr, MetaCard[] _cards, MetaID bodyCardID)
    {
        List<int> bodyParts = new List<int>(4);

		bool hasFallenBack = true;

        MetaCard[] cards = _cards;
        if (cards != null)
        {
			if (bodyCardID != null)
			{
				// pull the cards we need based on the desired body card ID
				cards = SelectBodyCards(MonoSingletonAuto<ProfileManager>.Instance, _cards, bodyCardID);
			}
			// A null card array becomes an empty list, so the lookups below find nothing and the
			// fallback applies.
			List<MetaCard> cs = new List<MetaCard>(cards ?? new MetaCard[0]);

            // First get the character
            MetaCard character = cs.Find(x => x.IsCharacterBaseCard());
			string bodyType = string.Empty;

            if(character != null)
            {
				// Then the corresponding part cards
				CharacterCardDefinition characterCardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID<CharacterCardDefinition>(character.externalID);
               	if(characterCardDef != null)
				{
					hasFallenBack = false;
					bodyType = characterCardDef.bodyType;
					foreach (string id in character.Data)
					{
						MetaCard part = cs.Find(x => x.internalID == id);

						if(part == null)
						{
							hasFallenBack = true;
							break;
						}

						CharacterPartCardDefinition partCardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(part.externalID) as CharacterPartCardDefinition;
						
						if(partCardDef == null)
						{
							hasFallenBack = true;
							break;
						}

						// Adds the part definition's external ID, keeping the order in which the
						// character's Data lists the parts.
						bodyParts.Add(partCardDef.externalID);                   
					}   
				}             
            }
        }

        // guard - if something went wrong and we can't find the requested character, we need to use the default from the consts
        if (hasFallenBack)
        {
            // Clearing first removes any parts gathered before the failure, so the fallback never
            // mixes with partial results.
            bodyParts.Clear();
            bodyParts.AddRange(MetaConstsManager.metaConsts.fallbackBodyParts);
            Debug.LogError("DANGER - EXTERNAL PROFILE INCOMPLETE, FALLING BACK TO DEFAULT BODY PARTS!");
        }

        return bodyParts;
    }

	/// <summary>
	/// Narrows the cards and finds the character the same way as GetExternalProfileBodyParts, but
	/// needs only the character definition, whose bodyType it returns. Missing part cards do not
	/// matter here. Any missing link returns the configured fallback body type without logging.
	/// </summary>
	public static string GetExternalProfileBodyType(this ProfileManager mgr, MetaCard[] _cards, MetaID bodyCardID)
    {
        MetaCard[] cards = _cards;
        if (cards != null)
        {
			if (bodyCardID != null)
			{
				// pull the cards we need based on the desired body card ID
				cards = SelectBodyCards(MonoSingletonAuto<ProfileManager>.Instance, _cards, bodyCardID);
			}
			List<MetaCard> cs = new List<MetaCard>(cards ?? new MetaCard[0]);

            //First get the character
            MetaCard character = cs.Find(x => x.IsCharacterBaseCard());
			string bodyType = string.Empty;

            if(character != null)
			{
				// return the correct body type for the proper body parts to come
               	CharacterCardDefinition characterCardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID<CharacterCardDefinition>(character.externalID);
				if(characterCardDef != null)
				{
					return characterCardDef.bodyType;
				}             
            }
        }

        // full circuit fallback
        return MetaConstsManager.metaConsts.fallbackBodyType;
    }

	/// <summary>
	/// Finds the local profile's current body card through GetBody and collects its part cards'
	/// external IDs in Data order. Part IDs that match no card are skipped rather than triggering
	/// the fallback, so the list can be shorter than Data. Only a missing character card or
	/// definition switches to the fallback parts, and nothing is logged.
	/// </summary>
	public static List<int> GetLocalProfileBodyParts(this ProfileManager mgr)
    {
        MetaID characterID = MonoSingletonAuto<ProfileManager>.Instance.GetBody();
        MetaCard character = MonoSingletonAuto<ProfileManager>.Instance.FindCard(characterID);

        List<int> bodyParts = new List<int>(4);

        bool hasFallenBack = true;
        if (character != null)
        {
            CharacterCardDefinition characterCardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID<CharacterCardDefinition>(character.externalID);
            if (characterCardDef != null)
            {
                hasFallenBack = false;
                foreach (var partID in character.Data)
                {
                    var partCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard(partID);
                    if (partCard != null)
                    {
                        bodyParts.Add(partCard.externalID);
                    }
                }
            }
        }

        // guard - if something went wrong and we can't find the requested character, we need to use the default from the consts
        if (hasFallenBack)
        {
            bodyParts.Clear();
            bodyParts.AddRange(MetaConstsManager.metaConsts.fallbackBodyParts);
        }

        return bodyParts;
    }

	/// <summary>
	/// Returns the bodyType from the local body card's definition, or the configured fallback body
	/// type when the card or its CharacterCardDefinition cannot be found.
	/// </summary>
	public static string GetLocalProfileBodyType(this ProfileManager mgr)
	{
		MetaID characterID = MonoSingletonAuto<ProfileManager>.Instance.GetBody();
        MetaCard character = MonoSingletonAuto<ProfileManager>.Instance.FindCard(characterID);

        if (character != null)
        {
			// return the correct body type for the proper body parts to come
            CharacterCardDefinition characterCardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID<CharacterCardDefinition>(character.externalID);
            if (characterCardDef != null)
            {
				return characterCardDef.bodyType;                    
            }
        }

        // full circuit fallback
        return MetaConstsManager.metaConsts.fallbackBodyType;
	}

	/// <summary>
	/// Finds the PvP base whose ProfileID matches and returns the count from its first reward
	/// string that contains "commodityCash". Example: "commodityCash:150" gives 150. A null
	/// PvpBases or Rewards list, no matching base, or no such reward gives 0. The test is a
	/// substring match, so any reward whose text includes the name counts.
	/// </summary>
	public static int PVPCashRewards(this ProfileManager mgr, MetaID opponentID)
	{		
		if (mgr.PvpBases == null)
		{
			return 0;
		}

		foreach (var pvpOpponents in mgr.PvpBases)
		{
			if (pvpOpponents.ProfileID == opponentID)
			{
				if(pvpOpponents.Rewards == null)
				{
					return 0;
				}

				foreach (var rewards in pvpOpponents.Rewards)
				{
					if(rewards.Contains("commodityCash"))
					{
						// Expects "name:count". Convert.ToInt32 throws a FormatException when the
						// count part is not a whole number.
						var data = rewards.Split(new char[]{':'});
						int count = Convert.ToInt32(data[1]);
						return count;
					}
				}
			}
		}

		return 0;	
    }

	/// <summary>
	/// Same lookup as PVPCashRewards, using the first reward string that contains
	/// "commodityTrophy". Example: "commodityTrophy:12" gives 12.
	/// </summary>
	public static int PVPTrophyRewards(this ProfileManager mgr, MetaID opponentID)
	{		
		if (mgr.PvpBases == null)
		{
			return 0;
		}

		foreach (var pvpOpponents in mgr.PvpBases)
		{
			if (pvpOpponents.ProfileID == opponentID)
			{
				if(pvpOpponents.Rewards == null)
				{
					return 0;
				}
				
				foreach (var rewards in pvpOpponents.Rewards)
				{
					if(rewards.Contains("commodityTrophy"))
					{
						var data = rewards.Split(new char[]{':'});
						int count = Convert.ToInt32(data[1]);
						return count;
					}
				}
			}
		}		
		return 0;	
    }

	/// <summary>
	/// Returns the Trophies of the first PvP base whose ProfileID matches, or 0 when PvpBases is
	/// null or no base matches.
	/// </summary>
	public static int PVPOpponentTrophies(this ProfileManager mgr, MetaID opponentID)
	{		
		if (mgr.PvpBases == null)
		{
			return 0;
		}

		foreach (var pvpOpponents in mgr.PvpBases)
		{
			if (pvpOpponents.ProfileID == opponentID)
			{
				return pvpOpponents.Trophies;
			}
		}		
		return 0;	
    }

	/// <summary>
	/// Converts the matching opponent's XP to a level through PlayerPromotionData.GetLevel. Returns
	/// 0 when PvpBases is null or no base matches.
	/// </summary>
	public static int PVPOpponentLevel(this ProfileManager mgr, MetaID opponentID)
	{		
		if (mgr.PvpBases == null)
		{
			return 0;
		}

		foreach (var pvpOpponents in mgr.PvpBases)
		{
			if (pvpOpponents.ProfileID == opponentID)
			{
				return PlayerPromotionData.GetLevel(pvpOpponents.XP);
			}
		}		
		return 0;	
    }

}
