/*
 * Card definition for a character part that ranks parts by price and resolves their prefab path.
 * SortKey computes the key once and caches it. ValidatedPrefabPath returns the prefab path if that
 * asset exists, and otherwise either an empty string or the character manager's default part.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterPartCardDefinition : CardDefinition
{
	public string bodyType;
	public string bodyPart;
	public string prefabPath;

	/// <summary>
	/// -99999999 marks the key as not yet computed.
	/// </summary>
	private int sortKey = -99999999;

	public int SortKey()
	{
		if (sortKey != -99999999)
		{
			return sortKey;
		}

		List<PurchaseItem> items = MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItemsByCardID(externalID);

		int highestCost = 0;
		// Gold costs are scaled so gold items outrank cash prices below the multiplier: GoldCost 3
		// gives 300000, which beats a CashCost of 5000. Items with neither flag are skipped, and a
		// null list returns 0 without caching.
		int cashMultiplier = 100000;

		if (items == null)
		{
			Debug.LogError("Cannot find SKU data for : " + friendlyID);
			return highestCost;
		}

		foreach (PurchaseItem item in items)
		{
			if (item.CanBuyWithGold)
			{
				highestCost = item.GoldCost * cashMultiplier > highestCost ? item.GoldCost * cashMultiplier : highestCost;
			}
			else if (item.CanBuyWithCash)
			{
				highestCost = item.CashCost > highestCost ? item.CashCost : highestCost;
			}
		}

		sortKey = highestCost;
		
		return sortKey;
	}

	public string ValidatedPrefabPath(bool fallback)
	{
		if (AssetManager.AssetExists(prefabPath))
		{
			return prefabPath;
		}
		if(!fallback)
		{
			return "";
		}

		Debug.LogError("FALLBACK FROM : " + prefabPath);
		return MonoSingletonAuto<CharacterManager>.Instance.DefaultPartAsset(bodyType, bodyPart);
	}
}

public class CharacterPartCard : CardTypeBase
{
}
