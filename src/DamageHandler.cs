/*
 * Turns space-separated damage strings into term lists and resolves named values from them.
 * ParseAttacker adds an attacker's weapon stats and then its string, and ParseReceiver reads the
 * terms a receiver applies to incoming damage. AddCondition and ParseConditionStrings add terms
 * that depend on the shot, and UpdateConditions switches them on or off per shot number. Resolve
 * merges the base terms with each active condition's terms on every read. External IDs tie a
 * damage name to cards that GetResolvedDamage flashes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Damage rules parsed from damage strings: what an attacker deals, what a receiver takes, and
/// the conditions and card bonuses that change it.
/// </summary>
public class DamageHandler
{
	public enum ConditionType
	{
		None,
	}

	public enum ConditionComparison
	{
		None,
		GreatherThan,
		LessThan,
		Equals,
		Modulus,
	}

	public string damageString;
	public HitInfo.DamageType damageType;
	public int score;
	public int raycastSelectWeight;

	/// <summary>One term of a damage string: NAME=value sets, NAME#+value adds, NAME%value scales
	/// by value percent, name_ON is a flag.</summary>
	private class Modifier
	{
		public string name;
		public char op;
		public float value;
	}

	private class Condition
	{
		public ConditionType type;
		public ConditionComparison comparison;
		public float value;
		public string modifyAmount;
		public int externalID;
		public bool active;
		public List<Modifier> modifiers = new List<Modifier>();
	}

	private List<Modifier> modifiers = new List<Modifier>();
	private List<Condition> conditions = new List<Condition>();
	private Dictionary<string, List<KeyValuePair<int, bool>>> externalIDs = new Dictionary<string, List<KeyValuePair<int, bool>>>();

	private static List<Modifier> ParseModifiers(string text)
	{
		List<Modifier> result = new List<Modifier>();
		if (string.IsNullOrEmpty(text))
		{
			return result;
		}
		foreach (string token in text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			Modifier modifier = new Modifier();
			// A flag keeps its name without the suffix and has no value; Resolve has no branch for
			// its op, so flags add nothing to damage.
			if (token.EndsWith("_ON", StringComparison.OrdinalIgnoreCase))
			{
				modifier.name = token.Substring(0, token.Length - 3).ToLower();
				modifier.op = '_';
				result.Add(modifier);
				continue;
			}
			// The first '=', '#' or '%' splits name from value. A token with none of them, with
			// nothing before it, or with a value that does not parse is dropped; "BASE#+5" gives
			// name base, op '#' and value 5.
			int index = token.IndexOfAny(new char[] { '=', '#', '%' });
			if (index <= 0 || !float.TryParse(token.Substring(index + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out modifier.value))
			{
				continue;
			}
			modifier.name = token.Substring(0, index).ToLower();
			modifier.op = token[index];
			result.Add(modifier);
		}
		return result;
	}

	private static void Seed(List<Modifier> list, string name, float value)
	{
		Modifier modifier = new Modifier();
		modifier.name = name;
		modifier.op = '=';
		modifier.value = value;
		list.Add(modifier);
	}

	private float Resolve(string name, float start, bool withModifiers)
	{
		name = name.ToLower();
		float value = start;
		float add = 0f;
		float scale = 1f;
		// Base terms come first and the terms of active conditions follow in list order, so a
		// later '=' replaces an earlier value.
		List<Modifier> all = new List<Modifier>(modifiers);
		foreach (Condition condition in conditions)
		{
			if (condition.active)
			{
				all.AddRange(condition.modifiers);
			}
		}
		foreach (Modifier modifier in all)
		{
			if (modifier.name != name)
			{
				continue;
			}
			if (modifier.op == '=')
			{
				value = modifier.value;
			}
			else if (modifier.op == '#')
			{
				add += modifier.value;
			}
			else if (modifier.op == '%')
			{
				scale *= modifier.value / 100f;
			}
		}
		// "BASE=10 BASE#5 BASE%150" gives (10 + 5) × 1.5 = 22.5, and two '%' terms multiply, so 50
		// and 200 leave the value as it was; without modifiers only the last '=' value, or start,
		// comes back.
		if (!withModifiers)
		{
			return value;
		}
		return (value + add) * scale;
	}

	public static List<string> DamageStringToFriendlyString(string damageString)
	{
		List<string> result = new List<string>();
		foreach (Modifier modifier in ParseModifiers(damageString))
		{
			switch (modifier.op)
			{
			case '=':
				result.Add(modifier.name + " " + modifier.value);
				break;
			case '#':
				// A '#' term of zero or more is shown with a plus, so BASE#5 reads "base +5";
				// flags show only their name.
				result.Add(modifier.name + " " + (modifier.value >= 0f ? "+" : string.Empty) + modifier.value);
				break;
			case '%':
				result.Add(modifier.name + " " + modifier.value + "%");
				break;
			default:
				result.Add(modifier.name);
				break;
			}
		}
		return result;
	}

	public void ParseAttacker(string attackerDamageString, WeaponDatabase.WeaponDBItem weapon)
	{
		damageString = attackerDamageString;
		modifiers = new List<Modifier>();
		if (weapon != null)
		{
			// Weapon stats go in before the string's terms, so a BASE= in the string replaces
			// bulletAttack.
			Seed(modifiers, "base", weapon.bulletAttack);
			Seed(modifiers, "reload", weapon.reloadTime);
			Seed(modifiers, "clip", weapon.clipCapacity);
			Seed(modifiers, "rof", weapon.bulletsPerSecond);
		}
		modifiers.AddRange(ParseModifiers(attackerDamageString));
	}

	public void ParseReceiver(string receiverDamageString)
	{
		// An empty receiver string keeps the earlier damageString; if there was none, the list
		// comes out empty.
		if (!string.IsNullOrEmpty(receiverDamageString))
		{
			damageString = receiverDamageString;
		}
		modifiers = ParseModifiers(damageString);
	}

	public void ParseConditionStrings()
	{
		foreach (Condition condition in conditions)
		{
			// Conditions get their terms only here, so a condition added after the last call has
			// none until this runs again.
			condition.modifiers = ParseModifiers(condition.modifyAmount);
		}
	}

	public void AddCondition(ConditionType type, ConditionComparison comparison, float value, string modifyAmount, int externalID)
	{
		Condition condition = new Condition();
		condition.type = type;
		condition.comparison = comparison;
		condition.value = value;
		condition.modifyAmount = modifyAmount;
		condition.externalID = externalID;
		conditions.Add(condition);
	}

	public void AddDamageToExternalID(string damageName, int externalID, bool flashCard)
	{
		damageName = damageName.ToLower();
		// Names are lowercased to match Resolve; each call adds another entry, even for a pair
		// already held.
		if (!externalIDs.ContainsKey(damageName))
		{
			externalIDs[damageName] = new List<KeyValuePair<int, bool>>();
		}
		externalIDs[damageName].Add(new KeyValuePair<int, bool>(externalID, flashCard));
	}

	/// <summary>Turns each condition on or off for this shot number.</summary>
	public void UpdateConditions(int shotNumber)
	{
		foreach (Condition condition in conditions)
		{
			switch (condition.comparison)
			{
			case ConditionComparison.GreatherThan:
				condition.active = shotNumber > condition.value;
				break;
			case ConditionComparison.LessThan:
				condition.active = shotNumber < condition.value;
				break;
			case ConditionComparison.Equals:
				condition.active = shotNumber == condition.value;
				break;
			case ConditionComparison.Modulus:
				// A modulus of 3 makes shots 0, 3 and 6 active; the value is truncated, and zero
				// or below never activates.
				condition.active = condition.value > 0f && shotNumber % (int)condition.value == 0;
				break;
			default:
				condition.active = false;
				break;
			}
		}
	}

	public float GetBaseDamage()
	{
		return Resolve("base", 0f, false);
	}

	public float GetResolvedDamage()
	{
		return GetResolvedDamage("base");
	}

	public float GetResolvedDamage(string damageName)
	{
		List<KeyValuePair<int, bool>> ids;
		if (externalIDs.TryGetValue(damageName.ToLower(), out ids))
		{
			foreach (KeyValuePair<int, bool> id in ids)
			{
				// Cards whose flag is set are flashed on every read of this damage, before the
				// value is resolved.
				if (id.Value)
				{
					MonoSingletonAuto<MetaAbilityManager>.Instance.FlashCard(id.Key);
				}
			}
		}
		return Resolve(damageName, 0f, true);
	}

	/// <summary>The damage a receiver takes from an incoming damage: its BASE terms applied to it.</summary>
	public float ApplyReceiver(float incomingDamage)
	{
		// The incoming damage is the start value, so a receiver's BASE= replaces it; with BASE%50
		// an incoming 40 becomes 20, and with BASE#-5 it becomes 35.
		return Resolve("base", incomingDamage, true);
	}
}
