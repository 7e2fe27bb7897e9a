/*
 * Loads card definition files through ServerDataManager and registers each list with
 * CardDefinitionManager, pairing a definition type with the card type it describes. Each request
 * callback parses the JSON and registers the result, returning false if anything throws and true
 * otherwise. Commodity cards also register an instancing hook and a body-text builder. The
 * instancing hook sets a card's amount from a "name:count" initialiser. The body-text builder
 * fills placeholders with the card amount and the player's trophy count. The mission callbacks
 * finish at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ItemManager : MonoSingletonAuto<ItemManager>
{
	// supporting
	List<GachaCardDefinition> gachaCardDefs = new List<GachaCardDefinition>();
	/// <summary>
	/// These lists, like the gacha list above, are replaced by the parsed file when the matching
	/// request callback runs.
	/// </summary>
	List<CommodityCardDefinition> commodityCardDefs = new List<CommodityCardDefinition>();
	List<PropertyCardDefinition> propertyCardDefs = new List<PropertyCardDefinition>();
	List<AccessCardDefinition> accessCardDefs = new List<AccessCardDefinition>();

    public void Awake()
    {
        return;
    }

	/// <summary>
	/// Sends one request per card file. Each callback registers only its own file, so a file that
	/// fails to parse makes only that callback return false.
	/// </summary>
	public void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistGachaCards.JSON", (data) =>
		{
			try
			{
				// If ToObject throws, gachaCardDefs keeps its previous list. If registration
				// throws, the new list is already stored but may be only partly registered.
				gachaCardDefs = ZalleLix.ToObject<List<GachaCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
				MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardDefinitions(gachaCardDefs.Cast<CardDefinition>(), typeof(GachaCardDefinition), typeof(GachaCard));
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		});

		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistCommodityCards.JSON", (data) =>
		{
			try
			{
				commodityCardDefs = ZalleLix.ToObject<List<CommodityCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
				// Registers OnCommodityCardInstanced along with the commodity definitions, so new
				// commodity cards can take their amount from an initialiser.
				MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardDefinitions(commodityCardDefs.Cast<CardDefinition>(), typeof(CommodityCardDefinition), typeof(CommodityCard), OnCommodityCardInstanced);
                // Maps CommodityCard to GetCommodityCardBodyText, which builds the body text for
                // that card type.
                MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardBodyTextMap(typeof(CommodityCard), GetCommodityCardBodyText);

            }
			catch (Exception)
			{
				return false;
			}

			return true;
		});

		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistPropertyCards.JSON", (data) =>
		{
			try
			{
				propertyCardDefs = ZalleLix.ToObject<List<PropertyCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
				MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardDefinitions(propertyCardDefs.Cast<CardDefinition>(), typeof(PropertyCardDefinition), typeof(PropertyCard));
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		});

		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistAccessCards.JSON", (data) =>
		{
			try
			{
				accessCardDefs = ZalleLix.ToObject<List<AccessCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
				MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardDefinitions(accessCardDefs.Cast<CardDefinition>(), typeof(AccessCardDefinition), typeof(AccessCard));
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		});

		// The PvP stage and defender files go through the generic helper below. It performs the
		// same parse-and-register steps, taking the definition type from TDefinition.
		RequestCardDefinitions<PVPStageCardDefinition>("HeistPVPStageCards.JSON", typeof(PVPStageCard));
		RequestCardDefinitions<PVPDefenderCardDefinition>("HeistPVPDefenderCards.JSON", typeof(PVPDefenderCard));
	}

	// A card file whose definitions are registered as they are, for cards of the given type.
	void RequestCardDefinitions<TDefinition>(string fileName, Type cardType) where TDefinition : CardDefinition
	{
		// As in the hand-written requests above, any exception during parsing or registration
		// makes the callback return false.
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile(fileName, (data) =>
		{
			try
			{
				List<TDefinition> defs = ZalleLix.ToObject<List<TDefinition>>(data, ZalleLix.JsonLib.FastJson);
				MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardDefinitions(defs.Cast<CardDefinition>(), typeof(TDefinition), cardType);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		});
	}

	// callbacks
    public IEnumerator OnStartMission_Async()
    {
        // yield break ends the iterator at its first step with no values, so a runner waiting on
        // it resumes without delay.
        yield break;
    }

    public IEnumerator OnEndMission_Async(int tierIndex, int missionIndex)
    {
        yield break;
    }
    /// <summary>
    /// Returns an empty string for a null card. Otherwise it loads the localised message keyed
    /// "CBODY_" plus the definition's friendly ID. It then replaces &lt;PLAYERTROPHIES&gt; with the
    /// player's trophy count and &lt;VALUE&gt; with the card's commodity amount. Example: "Worth
    /// &lt;VALUE&gt;" for a card holding 50 becomes "Worth 50".
    /// </summary>
    private string GetCommodityCardBodyText(MetaCard card)
    {
        if (card == null)
        {
            return string.Empty;
        }

        CardDefinition cardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(card.externalID);
        string baseText = TextManager.Msg("CBODY_" + cardDef.friendlyID);
        baseText = baseText.Replace("<PLAYERTROPHIES>", MonoSingletonAuto<ProfileManager>.Instance.Trophies().ToString());
        return baseText.Replace("<VALUE>", MetaCardExtensions.CommodityCardAmount(card).ToString());
    }

	/// <summary>
	/// Sets the commodity amount from a "name:count" initialiser and returns the same card.
	/// Example: "commodityCash:250" sets 250. "commodityCash", "a:b:c" or a non-numeric count all
	/// set 0, because value starts at 0 and TryParse writes 0 when it fails. A null initialiser
	/// leaves the amount unchanged, and the cast throws if the initialiser is not a string.
	/// </summary>
	private MetaCard OnCommodityCardInstanced(CardDefinition d, MetaCard c, object initialiser)
	{
		MetaCard metaCard = c;
		string initString = (string)initialiser;
		if (initString != null)
		{
			string[] initStrings = initString.Split(new char[]{':'});
			int value = 0;
			if (initStrings.Length == 2)
			{	
                int.TryParse(initStrings[1], out value);
			}
			// SetCommodityCardAmount does nothing when the card fails its CommodityCard type
			// check.
			metaCard.SetCommodityCardAmount(value);
		}
		return metaCard;
	}

    #region deal with rewards

    public void PostProcessRewards(List<MetaCard> addCards, List<MetaCard> removeCards)
	{
		// our health check on the player's card stack

		// get all the gacha cards the player has in their stack
		MetaCard[] playerGachaCards = MonoSingletonAuto<ProfileManager>.Instance.GachaCards();
        foreach(var playerGachaCard in playerGachaCards)
        {
            GachaCardDefinition gachaCardDefinition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(playerGachaCard.externalID) as GachaCardDefinition;
            if(gachaCardDefinition.type == "mystery")
            {
            }
        }
	}

        #endregion deal with rewards
}
