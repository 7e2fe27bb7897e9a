/*
 * Stores integer totals for two ranges of external IDs in one dense list: 18000–18013 map to slots
 * 0–13 and 4000–4003 to slots 14–17. The list grows with zeros on Add, and Get returns 0 for a
 * slot never written. String overloads convert friendly IDs through CardDefinitionManager, while
 * MetaCard overloads skip IDs outside both ranges instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommodityManager
{
	private int commodityBase = 18000;
	/// <summary>
	/// Both bounds are inclusive, giving 14 commodity IDs.
	/// </summary>
	private int commodityLast = 18000 + 13;

	private int jigsawBase = 4000;
	private int jigsawLast = 4000 + 3;
	
	List<int>	commodityValue = new List<int>();

	public CommodityManager()
	{

	}
	
	public void Reset()
	{
		commodityValue = new List<int>();
	}

	public bool ValidExtID(int externalID)
	{
		if (externalID >= commodityBase && externalID <= commodityLast)
		{
			return true;
		}

		if (externalID >= jigsawBase && externalID <= jigsawLast)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Jigsaw IDs follow the 14 commodity slots; 4002 gives 4002-4000+14 = 16. Any other ID throws,
	/// so the int and string Add, Sub and Get calls do too.
	/// </summary>
	public int ExtToSlot(int externalID)
	{
		if (externalID >= commodityBase && externalID <= commodityLast)
		{
			return externalID - commodityBase;
		}

		if (externalID >= jigsawBase && externalID <= jigsawLast)
		{
			return externalID - jigsawBase + ((commodityLast + 1) - commodityBase);
		}

		throw new System.ArgumentOutOfRangeException();
	}

	public int Get(int externalID)
	{
		int i = ExtToSlot(externalID);
		if (i < commodityValue.Count)
		{
			return commodityValue[i];
		}

		return 0;
	}
	
	public int Get(string friendlyID)
	{
		return Get(MonoSingletonAuto<CardDefinitionManager>.Instance.FriendlyIDToExternalID(friendlyID));
	}
	
	public void Add(int externalID, int value)
	{
		int i = ExtToSlot(externalID);
		// Pads with zeros up to the slot; a first Add to 4000 (slot 14) creates 15 entries.
		while (i >= commodityValue.Count)
		{
			commodityValue.Add(0);
		}

		commodityValue[i] = commodityValue[i] + value;
	}

	/// <summary>
	/// Totals may become negative, since no floor is applied.
	/// </summary>
	public void Sub(int externalID, int value)
	{
		Add(externalID, -value);
	}

	public void Add(string friendlyID, int value)
	{
		Add(MonoSingletonAuto<CardDefinitionManager>.Instance.FriendlyIDToExternalID(friendlyID), value);
	}

	public void Sub(string friendlyID, int value)
	{
		Add(friendlyID, -value);
	}

	public void Add(MetaCard metaCard)
	{
		if (ValidExtID(metaCard.ExternalID))
		{
			Add(metaCard.ExternalID, metaCard.GetValue());
		}
	}

	public void Sub(MetaCard metaCard)
	{
		if (ValidExtID(metaCard.ExternalID))
		{
			Sub(metaCard.ExternalID, metaCard.GetValue());
		}
	}
}
