using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The in-game shop table (PurchaseItem rows), looked up by item id or by the card an item gives,
/// optionally within a shop context such as "weapon".
/// </summary>
public class MetaPurchaseManager : MonoSingletonAuto<MetaPurchaseManager>
{
	List<PurchaseItem> purchaseItems = new List<PurchaseItem>();

	public void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistPurchaseItems.JSON", (data) =>
		{
			try
			{
				purchaseItems = JsonMapper.ToObject<List<PurchaseItem>>(data);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		});
	}

	public PurchaseItem GetPurchaseItem(string id)
	{
		return purchaseItems.Find(x => x.id == id);
	}

	public List<PurchaseItem> GetPurchaseItemsByCardID(int externalID)
	{
		return GetPurchaseItemsByCardID(MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(externalID));
	}

	/// <summary>
	/// The items that give this card; null when none does.
	/// </summary>
	public List<PurchaseItem> GetPurchaseItemsByCardID(string friendlyID)
	{
		List<PurchaseItem> found = purchaseItems.FindAll(x => x.items != null && Array.IndexOf(x.items, friendlyID) >= 0);
		return (found.Count > 0) ? found : null;
	}

	public List<PurchaseItem> GetPurchaseItemsByCardIDAndContext(int externalID, string context)
	{
		return GetPurchaseItemsByCardIDAndContext(MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(externalID), context);
	}

	public List<PurchaseItem> GetPurchaseItemsByCardIDAndContext(string friendlyID, string context)
	{
		List<PurchaseItem> found = GetPurchaseItemsByCardID(friendlyID);
		if (found == null)
		{
			return null;
		}
		found = found.FindAll(x => x.context == context);
		return (found.Count > 0) ? found : null;
	}
}
