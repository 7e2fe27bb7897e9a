/*
 * Loads three lists of weapon card definitions from server JSON files and registers them with the
 * card definition manager, then answers questions about the player's equipped weapon using those
 * definitions. The player's weapon is found through the profile. The weapon card's Data holds meta
 * IDs of part cards, and their external IDs lead to craft part definitions that carry damage
 * strings and prefab paths. Damage is worked out by joining the part damage strings and parsing
 * them with a DamageHandler. GetAbilityWeaponDamageMultiplier reads weaponBaseCardDefs, so the
 * LoadData callback for the base cards must have completed first. Jigsaw piece body text for base
 * part cards is also built here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MetaWeaponManager : MonoSingletonAuto<MetaWeaponManager>
{
    /// <summary>
    /// Set only by the LoadData callback for the base card file, so it stays null until that data
    /// arrives and deserializes.
    /// </summary>
    private List<WeaponBaseCardDefinition> weaponBaseCardDefs;
    private List<WeaponBasePartCardDefinition> weaponBasePartCardDefs;
    private List<WeaponCraftPartCardDefinition> weaponCraftPartCardDefs;

    public MetaWeaponManager()
    {
    }

    /// <summary>
    /// Starts three independent file requests. Each callback deserializes its list and registers
    /// it, returning true on success. It returns false if parsing or registration throws, and in
    /// that case the field may stay null or hold a list that was never registered. Nothing here
    /// orders the three callbacks relative to one another.
    /// </summary>
    public void LoadData()
    {
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile(
			"HeistWeaponBaseCards.JSON",
			(data) =>
			{
				try
				{	
					weaponBaseCardDefs = ZalleLix.ToObject<List<WeaponBaseCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
					
					// The definitions are registered through their CardDefinition base type. The
					// null instance callback means base weapon cards get no extra setup when they
					// are instanced.
					MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardDefinitions(
						weaponBaseCardDefs.Cast<CardDefinition>(), typeof(WeaponBaseCardDefinition), typeof(WeaponBaseCard), null);
				}
				catch (Exception)
				{
					return false;
    			}
    			
    			return true;
			});
		
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile(
			"HeistWeaponBasePartCards.JSON",
			(data) =>
			{
				try
				{
					weaponBasePartCardDefs = ZalleLix.ToObject<List<WeaponBasePartCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
					
					// Only base part cards register an instance callback, so a string initialiser
					// sets the piece amount. They also register a body text provider for
					// WeaponBasePartCard.
					MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardDefinitions(
						weaponBasePartCardDefs.Cast<CardDefinition>(), typeof(WeaponBasePartCardDefinition), typeof(WeaponBasePartCard), OnWeaponBasePartCardInstanced);
					
					MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardBodyTextMap(
						typeof(WeaponBasePartCard), GetWeaponBasePartCardBodyText);
				}
				catch (Exception)
				{
					return false;
    			}
    			
    			return true;
			});
		
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile(
			"HeistWeaponCraftPartCards.JSON",
			(data) =>
			{
				try
				{
					weaponCraftPartCardDefs = ZalleLix.ToObject<List<WeaponCraftPartCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
					
					MonoSingletonAuto<CardDefinitionManager>.Instance.RegisterCardDefinitions(
						weaponCraftPartCardDefs.Cast<CardDefinition>(), typeof(WeaponCraftPartCardDefinition), typeof(WeaponCraftPartCard), null);
				}
				catch (Exception)
				{
					return false;
    			}
    			
    			return true;
			});
    }

	/// <summary>
	/// Returns the player's resolved "BASE" damage divided by the "BASE" damage of the initial
	/// parts of the first base definition that matches the player's weapon type, passed through the
	/// metaconsts remap. It returns 1 when scaling is off, when no definition matches, or when that
	/// reference damage is not positive.
	/// </summary>
	public float GetAbilityWeaponDamageMultiplier()
	{
		if(!MetaConstsManager.metaConsts.abilityWeaponScalingEnabled)
		{
			return 1f;
		}
		
		float npcRawDamage = 0f;
		// If the player has no weapon card, the type is "Unknown". If no definition has that type,
		// npcRawDamage stays 0 and the method falls through to 1.
		foreach(WeaponBaseCardDefinition def in weaponBaseCardDefs)
		{
			if(def.type == MonoSingletonAuto<MetaWeaponManager>.Instance.PlayerMetaWeaponType())
			{
				string npcDamageString = string.Empty;
				// initialCraftParts holds friendly IDs. Any ID that does not resolve to a craft
				// part definition adds nothing, and the trailing space keeps the damage strings
				// apart for parsing.
				foreach (string part in def.initialCraftParts)
				{
				    WeaponCraftPartCardDefinition craftPartDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(part) as WeaponCraftPartCardDefinition;
				    if (craftPartDef != null)
				    {
				        npcDamageString += craftPartDef.damageString + " ";
				    }
				}
				
				DamageHandler npcDamageHandler = new DamageHandler();
        		npcDamageHandler.ParseAttacker(npcDamageString, null);
        		npcRawDamage = npcDamageHandler.GetResolvedDamage("BASE");
				
				break;
			}
		}
		
		// This guard also keeps the division below from dividing by zero.
		if(npcRawDamage > 0f)
		{
			string playerDamageString = string.Empty;
	        IEnumerable<int> partIDs = EnumeratePlayerMetaWeaponPartExternalIDs();
	        foreach (int weaponPartID in partIDs)
	        {
	            WeaponCraftPartCardDefinition craftPartDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(weaponPartID) as WeaponCraftPartCardDefinition;
	            if (craftPartDef != null)
	            {
	                playerDamageString += craftPartDef.damageString + " ";
	            }
	        }
	        
	        DamageHandler playerDamageHandler = new DamageHandler();
	        playerDamageHandler.ParseAttacker(playerDamageString, null);
	        float playerRawDamage = playerDamageHandler.GetResolvedDamage("BASE");
	        
	        // Example: player BASE 30 against reference BASE 20 gives a ratio of 1.5 before the
	        // remap.
	        float result = playerRawDamage / npcRawDamage;
			return MetaConstsManager.AbilityWeaponScalingRemap(result);
		}

		return 1f;
	}

    /// <summary>
    /// The initialiser is read as a string of the form "prefix:amount". For example, "x:3" sets the
    /// amount to 3. A string without exactly two parts, or with an amount that does not parse, sets
    /// 0. A null initialiser leaves the card unchanged.
    /// </summary>
    private MetaCard OnWeaponBasePartCardInstanced(CardDefinition d, MetaCard c, object initialiser)
    {
		var card = c;
		
		string jigsawData = (string)initialiser;
		if(jigsawData != null)
		{
			string[] splitData = jigsawData.Split(':');
			int amount = 0;
			if(splitData.Count() == 2)
			{
				int.TryParse(splitData[1], out amount);
			}
			card.SetWeaponBasePartCardAmount(amount);
		}

		return card;
    }

	/// <summary>
	/// A card value of zero or less means the card holds no count of its own. In that case the
	/// piece count is taken from the profile's jigsaw pieces for the definition's type, and the
	/// profile wording is used.
	/// </summary>
	public string GetWeaponBasePartCardBodyText(MetaCard card)
	{
		if(card == null)
		{
			return string.Empty;
		}
		
		bool fromProfile = false;
		int curr = card.GetValue();
		if(curr <= 0)
		{
			var weaponDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(card.externalID) as WeaponBasePartCardDefinition;
			curr = MonoSingletonAuto<ProfileManager>.Instance.GetJigsawPiecesForType(weaponDef.type);
			fromProfile = true;
		}

		return GetWeaponBasePartCardBodyText(card, curr, false, fromProfile);
	}
    
    /// <summary>
    /// In profile mode, GetNeededForNextBaseWeapon returns the pieces needed and outputs a rarity
    /// and an est value, and the branch is chosen from these. Rarity 0 gives the "more jigsaws"
    /// text with needed minus current: needed 10 and current 4 shows 6. needed == 0 with current
    /// &gt;= est gives the all-pieces text at that rarity. showFull with current == est gives the
    /// all-pieces text one rarity lower.
    /// </summary>
    public string GetWeaponBasePartCardBodyText(MetaCard card, int currPieces, bool showFull, bool profile = false)
    {        
        if(card == null)
		{
			return string.Empty;
		}
		
        var weaponDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(card.externalID) as WeaponBasePartCardDefinition;
        
        if(profile)
        {
            string value = TextManager.Msg("CBODY_" + weaponDef.friendlyID);
            int rarity;
            int est;
            int needed = MonoSingletonAuto<ProfileManager>.Instance.GetNeededForNextBaseWeapon(currPieces, weaponDef.type, out rarity, out est);
            if (rarity == 0) 
            {
            	string rtn = TextManager.Msg("WEPN_MoreJigsawsWeaponNum").Replace("<JIGSAWSNEEDEDNUM>", (needed-currPieces).ToString()).Replace("<JIGSAWSNEEDEDPART>", TextManager.Msg("WEAP_Name_" + weaponDef.type));
            	rtn = rtn.Replace("<JIGSAWSNEEDED>", ((needed-currPieces).ToString() + " " + TextManager.Msg("WEAP_Name_" + weaponDef.type)));   
                return rtn;
            } 
            else if (needed == 0 && currPieces >= est) 
            {
                string body = TextManager.Msg("CBODY_AllJigsawPieces");
                CardRarity newCardRarity = (CardRarity)rarity;
                return body.Replace("<RARITY>", TextManager.Msg("RARITY_" + rarity) + " " + TextManager.Msg("WEAP_Name_" + weaponDef.type));
            } 
            else if (showFull && currPieces == est) 
            {
                string body = TextManager.Msg("CBODY_AllJigsawPieces");
                CardRarity newCardRarity = (CardRarity)(rarity -1);
                return body.Replace("<RARITY>", TextManager.Msg("RARITY_" + (rarity-1)) + " " + TextManager.Msg("WEAP_Name_" + weaponDef.type));
            }
            
            // Fallback count: needed minus (current minus est). For example, needed 5, current 12
            // and est 10 shows 3.
            value = value.Replace("<VALUE>", (needed-(currPieces - est)).ToString());
            return value.Replace("<RARITY>", TextManager.Msg("RARITY_" + rarity));
        }
        
        // The plural text key is used only above 1, so counts of 0 and 1 both use the singular
        // key.
        string body2 = currPieces > 1 ? TextManager.Msg("CBODY_JigsawsParts") : TextManager.Msg("CBODY_JigsawsPart");
        body2 = body2.Replace("<JIGSAWSNUM>", currPieces.ToString());
        body2 = body2.Replace("<JIGSAWSPART>", TextManager.Msg("WEAP_Name_" + weaponDef.type));
        
        return body2;
    }

    /// <summary>
    /// Returns the prefab path of a craft part, or an empty string when no definition has this
    /// friendly ID.
    /// </summary>
    public string WeaponAssetFromFriendlyID(string id)
    {
        CardDefinition item = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(id);
        if (item == null)
        {
            return string.Empty;
        }
        var craftPartDef = item as WeaponCraftPartCardDefinition;
        return craftPartDef.prefabPath;
    }

    public string WeaponAssetFromExternalID(int id)
    {
        CardDefinition item = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(id);
        if (item == null)
        {
            return string.Empty;
        }
        var craftPartDef = item as WeaponCraftPartCardDefinition;
        return craftPartDef.prefabPath;
    }

    /// <summary>
    /// Maps the four weapon type names to fixed IDs and returns -1 for any other string. The
    /// comparison is case-sensitive.
    /// </summary>
    public int CraftWeaponDBidFromType(string type)
    {
        switch (type)
        {
            case "Automatic":
                return 1103;

            case "Pistol":
                return 1100;

            case "Rifle":
                return 1101;

            case "Shotgun":
                return 1102;
        }
        return -1;
    }

    public int CraftWeaponBaseIDFromType(string type)
    {
        switch(type)
        {
            case "Automatic":
                return 3002;
                
            case "Pistol":
                return 3000;
                
            case "Rifle":
                return 3003;
                
            case "Shotgun":
                return 3001;
        }
        return -1;
    }

    /// <summary>
    /// Filters every registered craft part definition by both weapon type and part type, keeping
    /// registration order.
    /// </summary>
    public IList<string> EnumerateWeaponPartFriendlyIDs(string weaponType, string weaponPartType)
    {
        var list = new List<string>();
        IEnumerable<WeaponCraftPartCardDefinition> enumerable = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitions(typeof(WeaponCraftPartCardDefinition)).Cast<WeaponCraftPartCardDefinition>();
        list.AddRange(
	        from x in enumerable
	        where x.type == weaponType && x.partType == weaponPartType
	        select x.friendlyID);
        return list;
    }

    /// <summary>
    /// Concatenates results for each name of CraftWeaponPartTypes, so the output is grouped in enum
    /// name order.
    /// </summary>
    public IList<string> EnumerateWeaponPartFriendlyIDs(string weaponType)
    {
        var list = new List<string>();
        foreach (string current in EnumHelper.EnumNames(typeof(CraftWeaponPartTypes)))
        {
            list.AddRange(EnumerateWeaponPartFriendlyIDs(weaponType, current));
        }
        return list;
    }

    public string CraftWeaponName(string weaponType)
    {
        return TextManager.Msg("WEAP_Name_" + weaponType);
    }

    /// <summary>
    /// Each entry in the weapon card's Data is cast to a MetaID and looked up in the profile, and
    /// entries with no card are skipped. When the player has no weapon card, a fixed list of four
    /// external IDs is returned instead.
    /// </summary>
    public IEnumerable<int> EnumeratePlayerMetaWeaponPartExternalIDs()
    {
        var list = new List<int>();
        
        MetaID myWeapon = MonoSingletonAuto<ProfileManager>.Instance.GetWeapon();
        MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.FindCard(myWeapon);
        if (card != null) 
        {
            foreach (string weaponMetaId in card.Data)
            {
                MetaCard foundCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard((MetaID)weaponMetaId);
                if (foundCard != null)
                {
                    list.Add(foundCard.ExternalID);
                }   
            }
        }
        else
        {
            list.Add(6120);
            list.Add(6130);
            list.Add(6140);
            list.Add(6150);
        }
        
        return list;
    }

	/// <summary>
	/// Returns "Unknown" when there is no weapon card or its definition is not a base weapon
	/// definition.
	/// </summary>
	public string PlayerMetaWeaponType()
	{
        MetaID myWeapon = MonoSingletonAuto<ProfileManager>.Instance.GetWeapon();
        MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.FindCard(myWeapon);
        if (card != null) 
        {
	    	var weaponDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(card.externalID) as WeaponBaseCardDefinition;
	    	if(weaponDef != null)
			{
				return weaponDef.type;
			}
        }
        
        return "Unknown";
	}
	
	/// <summary>
	/// Prefab paths come back in the same order as the part IDs. IDs that are not craft parts are
	/// dropped.
	/// </summary>
	public IEnumerable<string> EnumeratePlayerMetaWeaponAssets()
	{
        var list = new List<string>();
        IEnumerable<int> enumerable = MonoSingletonAuto<MetaWeaponManager>.Instance.EnumeratePlayerMetaWeaponPartExternalIDs();
        foreach (int id in enumerable)
        {
            WeaponCraftPartCardDefinition craftPartDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(id) as WeaponCraftPartCardDefinition;
            if(craftPartDef != null)
			{
				list.Add(craftPartDef.prefabPath);
			}
        }

        return list;
	}
	
	/// <summary>
	/// Builds one damage string from the parts, skipping empty ones, and adds the HydroShock bonus
	/// for that ammo. The attack attribute is scaled by 10 divided by bullets per second: attribute
	/// 20 at 5 bullets per second becomes 40 and is appended as "BASE#+40". It is truncated to an
	/// int and left out when it is not positive.
	/// </summary>
	public DamageHandler SetupPlayerWeaponDamageHandler(WeaponProjectile wproj, WeaponDatabase.AmmoType ammoType = WeaponDatabase.AmmoType.Normal)
	{
        string playerDamageString = string.Empty;
        IEnumerable<int> enumerable = MonoSingletonAuto<MetaWeaponManager>.Instance.EnumeratePlayerMetaWeaponPartExternalIDs();
        foreach (int weaponPartID in enumerable)
        {
            WeaponCraftPartCardDefinition craftPartDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(weaponPartID) as WeaponCraftPartCardDefinition;
            if (craftPartDef != null  &&  craftPartDef.damageString != string.Empty)
            {
                playerDamageString += " " + craftPartDef.damageString;
            }
        }
        
        if(ammoType == WeaponDatabase.AmmoType.HydroShock)
        {
        	playerDamageString += " " + MetaConstsManager.metaConsts.hydroShockDamageBonus;
        }
        
        float attackAttr = MonoSingletonAuto<ProfileManager>.Instance.AttributeAttackRemapValue();
        if(wproj.WeaponDBInstance != null && wproj.WeaponDBInstance.bulletsPerSecond > 0f)
        {
        	attackAttr *= (10f/wproj.WeaponDBInstance.bulletsPerSecond);
		}
        if (attackAttr > 0f) 
        {
            playerDamageString += " BASE#+" + ((int)attackAttr).ToString();
        }
        
        DamageHandler playerDamageHandler = new DamageHandler();
        // The handler is attached to the projectile before the ability manager rewrites the
        // string, so the projectile already holds this handler during that call.
        wproj.attackDamageHandler = playerDamageHandler;
        
        playerDamageString = MonoSingletonAuto<MetaAbilityManager>.Instance.ModifyPlayerDamageString(playerDamageString, wproj);
        wproj.prevProjectileType = WeaponDatabase.AmmoType.Normal;
        
        // The string is parsed against the projectile's weapon database instance, and only after
        // that are the condition strings parsed.
        playerDamageHandler.ParseAttacker(playerDamageString, wproj.WeaponDBInstance);
        playerDamageHandler.ParseConditionStrings();
        return playerDamageHandler;
	}
}
