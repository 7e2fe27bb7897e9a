/*
 * Typed accessors for the values a MetaCard stores. The amount getters and setters first check the
 * card's type with VerifyType; on a mismatch they return 0 or leave the card unchanged. Weapon
 * base cards keep base-part IDs in Data[0] and craft-part IDs in Data[1] as comma-separated text,
 * which is written without duplicates and read back into MetaID lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MetaCardExtensions
{
	/// <summary>
	/// Any non-commodity card gives 0, so a result of 0 does not tell that case apart from a
	/// commodity card holding 0.
	/// </summary>
	public static int CommodityCardAmount(this MetaCard card)
	{
		if (card.VerifyType<CommodityCard>() == false)
		{
			return 0;
		}
		return card.GetValue();
	}

	public static void SetCommodityCardAmount(this MetaCard card, int amount)
	{
		if (card.VerifyType<CommodityCard>() == false)
		{
			return;
		}

		card.SetValue(amount);
	}

	public static void SetWeaponBasePartCardAmount(this MetaCard card, int amount)
	{
		if (card.VerifyType<WeaponBasePartCard>() == false)
		{
			return;
		}

		card.SetValue(amount);
	}

	public static void SetAbilityCardAmount(this MetaCard card, int amount)
	{
		if (card.VerifyType<AbilityCard>() == false)
		{
			return;
		}

		card.SetValue(amount);
	}

	// weapons
	public static List<MetaID> WeaponBasePartCards(this MetaCard card)
	{
		card.VerifyType<WeaponBaseCard>();
		return CSVToStringArray(card.Data[0]);
	}

	public static void SetWeaponBasePartCards(this MetaCard card, List<MetaID> baseParts)
	{
		card.VerifyType<WeaponBaseCard>();
		card.Data[0] = CSVFromStringArray(baseParts);
	}

	// crafting
	public static List<MetaID> WeaponCraftPartCards(this MetaCard card)
	{
		card.VerifyType<WeaponBaseCard>();
		return CSVToStringArray(card.Data[1]);
	}

	public static void SetWeaponCraftPartCards(this MetaCard card, List<MetaID> craftParts)
	{
		card.VerifyType<WeaponBaseCard>();
		card.Data[1] = CSVFromStringArray(craftParts);
	}

	// helpers
	private static List<MetaID> CSVToStringArray(string str)
	{
		// An empty string returns an empty list. Split would instead return one empty piece, which
		// would become a single blank ID.
		if (str.Length == 0)
		{
			return new List<MetaID>();
		}
		string[] array = str.Split(',');
		var metaStrings = new List<MetaID>(array.Length);
		foreach (string s in array)
		{
			// Each string piece is converted to MetaID implicitly as it is added.
			metaStrings.Add(s);
		}
		return metaStrings;
	}

	private static string CSVFromStringArray(List<MetaID> vals)
	{
		// remove duplicates (the cards we explicitly gave a stamp)
		MetaID[] lst = vals.Distinct().ToArray();

		// Joins the distinct IDs with commas in first-seen order. Example: {a, b, a} becomes
		// "a,b", and an empty list becomes an empty string.
		string res = string.Empty;
		for (int i = 0; i < lst.Length; i++)
		{
			res += lst[i];
			if (i < (lst.Length - 1))
			{
				res += ",";
			}
		}
		return res;
	}
}
