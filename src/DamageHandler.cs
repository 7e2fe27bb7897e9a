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

	public static List<string> DamageStringToFriendlyString(string damageString)
	{
		throw new NotImplementedException();
	}

	public void ParseAttacker(string attackerDamageString, WeaponDatabase.WeaponDBItem weapon)
	{
		throw new NotImplementedException();
	}

	public void ParseReceiver(string receiverDamageString)
	{
		throw new NotImplementedException();
	}

	public void ParseConditionStrings()
	{
		throw new NotImplementedException();
	}

	public void AddCondition(ConditionType type, ConditionComparison comparison, float value, string modifyAmount, int externalID)
	{
		throw new NotImplementedException();
	}

	public void AddDamageToExternalID(string damageName, int externalID, bool flashCard)
	{
		throw new NotImplementedException();
	}

	public void UpdateConditions(int shotNumber)
	{
		throw new NotImplementedException();
	}

	public float GetBaseDamage()
	{
		throw new NotImplementedException();
	}

	public float GetResolvedDamage()
	{
		throw new NotImplementedException();
	}

	public float GetResolvedDamage(string damageName)
	{
		throw new NotImplementedException();
	}
}
