/*
 * Parses pipe-separated definition strings into item cards. Each field is found with a regex such
 * as |AGG:value; the ItemCard helpers split the whole match on ':' and parse the second piece,
 * returning 0 or an empty string when the field is missing or malformed. EnemyCard reads its stats
 * this way, then takes weapon IDs and a damage string from the enemy manager's definition named by
 * the enemy: field. EnemyBuffCard reuses the parsing to build percentage buffs matched to a card's
 * defDeck, and DestructionCard reads health, value and damage.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class ItemCard
{
	//--------------------------------------------------------------------------------------
	public float frequency;
	
	
	//--------------------------------------------------------------------------------------
	protected float ExtractFloat(string src, string rx)
	{
		Match match = Regex.Match(src, rx);
		float value = 0f;
		if (match.Success == false)
		{
			return value;
		}

		// match.Value includes the key, so |AGG:0.7 splits into |AGG and 0.7; a value containing
		// ':' is cut at that colon. A failed parse leaves 0.
		string[] results = match.Value.Split(new char[] { ':' });
		if(results.Length < 2)
		{
			return value;
		}
		
		float.TryParse(results[1], out value);
		return value;
	}

	//--------------------------------------------------------------------------------------
	protected int ExtractInt(string src, string rx)
	{
		Match match = Regex.Match(src, rx);
		int value = 0;
		if (match.Success == false)
		{
			return value;
		}
		
		string[] results = match.Value.Split(new char[] { ':' });
		if(results.Length < 2)
		{
			return value;
		}
		
		int.TryParse(results[1], out value);
		return value;
	}
	
	
	//--------------------------------------------------------------------------------------
	protected string ExtractString(string src, string rx)
	{
		Match match = Regex.Match(src, rx);
		if (match.Success == false)
		{
			return string.Empty;
		}
		
		string[] results = match.Value.Split(new char[] { ':' });
		if(results.Length < 2)
		{
			return string.Empty;
		}
		
		// No trimming is applied, so the value keeps any spaces up to the next '|' or the end of
		// the string.
		return results[1];
	}
}
	
	
public class EnemyCard : ItemCard
{
	//--------------------------------------------------------------------------------------
	public string name;
	public float aggression;
	public int weaponID;
	public int secondaryWeaponID;
	public int characterMask;
	
	public float DPSMin;
	public float DPSMax;
	public float HPMin;
	public float HPMax;
	
	public float armour;
	public string equipment;
	public string damageReceiveString;
	public string damageWeaponString;
	public string aiType;
	public string aiModifier;
	public string defDeck;
	
	// small hack to allow creation of behaviour decks from spawn enemy cards
	private string attributeString = string.Empty;  
	
	// REMINDER: Don't forget to trim any currently used regex strings from spawn point contoller names!!
	// a cheap way of defining an untrimmed keyword
    private string rxHealth 			= "\\|H:([^\\|]+)";
    private string rxAggression 		= "\\|AGG:([^\\|]+)";
    private string rxDPS 				= "\\|DPS:([^\\|]+)";
    private string rxDPS2 			= "\\|DPS2:([^\\|]+)";
    private string rxArmour 			= "\\|ARM:([^\\|]+)";
    /// <summary>
    /// The archetype key has no leading '|', so it matches enemy: anywhere in the string, including
    /// at the very start.
    /// </summary>
    private string rxArchetype 		= "enemy:([^\\|]+)";
    private string rxFrequency 		= "\\|FRQ:([^\\|]+)";
	private string rxEquipment 		= "\\|EQP:([^\\|]+)";
	private string rxDamageString 	= "\\|DMG:([^\\|]+)";
	private string rxAIType 			= "\\|AI:([^\\|]+)";
	private string rxAIMod 			= "\\|AIMOD:([^\\|]+)";
	private string rxDefDeck 			= "\\|DFDK:([^\\|]+)";
	
	
	//--------------------------------------------------------------------------------------
	public EnemyCard()
	{
	}
	
	//--------------------------------------------------------------------------------------
	public EnemyCard(string enemyDef)
	{
		// The raw string is kept so the debug copy constructor can re-parse it.
		attributeString = enemyDef;
		BuildAttributes(enemyDef);
		// The definition lookup uses the archetype name parsed just above, so BuildAttributes must
		// run first.
		BuildDefinition(name);
	}
	
	//--------------------------------------------------------------------------------------
	// Debug Use Only
	public EnemyCard(EnemyCard src, string archetypeDef)
	{
		// clone/copy
		BuildAttributes(src.attributeString);
		
		// reconstruct with archetype def
		name = archetypeDef;
		// Re-parses the source card's string, then looks up the definition under the given
		// archetype instead of the parsed name.
		BuildDefinition(name);
	}
	
	
	//--------------------------------------------------------------------------------------
	protected void BuildAttributes(string enemyDef)
	{
		// first reset these after a spawn point change is made
		characterMask = 0;
		
		// parse out construction properties 
		name = ExtractString(enemyDef, rxArchetype);
		aggression = ExtractFloat(enemyDef, rxAggression);
		// Frequencies are stored as percentages: FRQ:0.25 becomes 25, the scale that
		// PullRandomCard draws against.
		frequency = ExtractFloat(enemyDef, rxFrequency) * 100.0f;
		DPSMin = ExtractFloat(enemyDef, rxDPS);
		HPMin = ExtractFloat(enemyDef, rxHealth);
		armour = ExtractFloat(enemyDef, rxArmour);
		equipment = ExtractString(enemyDef, rxEquipment);
		damageWeaponString = ExtractString(enemyDef, rxDamageString);
		
		// Only one health value is parsed, so HPMin and HPMax start equal; a missing or
		// non-positive DPS2 makes DPSMax equal DPSMin.
		HPMax = HPMin;
		
		DPSMax = ExtractFloat(enemyDef, rxDPS2);
		if(DPSMax <= 0)
		{
			DPSMax = DPSMin;
		}
		
		aiType = ExtractString(enemyDef, rxAIType);
		aiModifier = ExtractString(enemyDef, rxAIMod);
		defDeck = ExtractString(enemyDef, rxDefDeck);
	}
	
	//--------------------------------------------------------------------------------------
	private void BuildDefinition(string defName)
	{
		EnemyDefinition ed = EnemyManager.Instance.EnemyDefinition(defName);
		weaponID = 0;
		secondaryWeaponID = 0;
		// Index 0 is the primary weapon ID and index 1 the secondary; missing entries leave 0.
		if (ed.weaponExternalID != null)
		{
			if (ed.weaponExternalID.Length > 1)
			{
				secondaryWeaponID = ed.weaponExternalID[1];
			}
			if (ed.weaponExternalID.Length > 0)
			{
				weaponID = ed.weaponExternalID[0];
			}
			
		}

		damageReceiveString = ed.damageReceiveString;
	}

	public void TryApplyBuffCard(EnemyBuffCard buffCard)
	{
		// A buff applies only to cards whose defDeck names the buff card's deck field.
		if(buffCard.name != defDeck)
		{
			return;
		}
		frequency = ApplyBuff(frequency, buffCard.frequency);
		HPMin = ApplyBuff(HPMin, buffCard.HPMin);
		HPMax = ApplyBuff(HPMax, buffCard.HPMax);
		armour = ApplyBuff(armour, buffCard.armour);
		DPSMin = ApplyBuff(DPSMin, buffCard.DPSMin);
		DPSMax = ApplyBuff(DPSMax, buffCard.DPSMax);
	}
	
	//--------------------------------------------------------------------------------------
	private float ApplyBuff(float src, float buff)
	{
		// buff is a percentage of the current value: 200 with buff 10 gives 220, and with -25
		// gives 150. A zero buff leaves the value untouched, and each call compounds on the last.
		if(buff == 0.0f)
		{
			return src;
		}
		float buffTotal = ((buff / 100.0f) * src);
		return (src + buffTotal);		// This can never be reversed
	}
}


public class EnemyBuffCard : EnemyCard
{
	/// <summary>
	/// Read from the deck: field, replacing the enemy: name set by BuildAttributes. No definition
	/// lookup is done, so weapon IDs and damageReceiveString stay at their defaults.
	/// </summary>
	private string rxDeck 			= "deck:([^\\|]+)";
	
	//----------------------------------------------------------------------------------
	public EnemyBuffCard(string enemyDef)
	{
		// build as usual
		BuildAttributes(enemyDef);		

		// link to enemy deck name (used elsewhere)
		name = ExtractString(enemyDef, rxDeck);
	}
	
}


public class DestructionCard : ItemCard
{
	//-------------------------------------------------------------------
	public float	health;
	public float	cash;
	public float 	damage;
	
	private string rxHealth 			= "\\|H:([^\\|]+)";
    private string rxCash 			= "\\|VAL:([^\\|]+)";
	private string rxDamage 			= "\\|DMG:([^\\|]+)";
	
	public DestructionCard(string def)
	{
		// Missing fields become 0.
		health 		= ExtractFloat(def, rxHealth);
		cash 		= ExtractFloat(def, rxCash);
		damage		= ExtractFloat(def, rxDamage);
	}
}
