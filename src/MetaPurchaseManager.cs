using System;
using System.Collections.Generic;

/// <summary>
/// The in-game shop table (PurchaseItem rows), looked up by item id or by the card an item gives,
/// optionally within a shop context such as "weapon".
/// </summary>
public class MetaPurchaseManager : MonoSingletonAuto<MetaPurchaseManager>
{
	public void LoadData()
	{
		throw new NotImplementedException();
	}

	public PurchaseItem GetPurchaseItem(string id)
	{
		throw new NotImplementedException();
	}

	public List<PurchaseItem> GetPurchaseItemsByCardID(int externalID)
	{
		throw new NotImplementedException();
	}

	public List<PurchaseItem> GetPurchaseItemsByCardID(string friendlyID)
	{
		throw new NotImplementedException();
	}

	public List<PurchaseItem> GetPurchaseItemsByCardIDAndContext(int externalID, string context)
	{
		throw new NotImplementedException();
	}

	public List<PurchaseItem> GetPurchaseItemsByCardIDAndContext(string friendlyID, string context)
	{
		throw new NotImplementedException();
	}
}
