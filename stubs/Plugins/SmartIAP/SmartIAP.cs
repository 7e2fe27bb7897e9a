// Stand-in for the SmartIAP store-billing plugin's entry class: the store knows the requested items by
// id only (no price) and never sells: every purchase is answered as failed.
using System.Collections.Generic;

public class SmartIAP
{
	private static readonly SmartIAP instance = new SmartIAP();

	private readonly Dictionary<string, SmartIAPItem> items = new Dictionary<string, SmartIAPItem>();

	public static SmartIAP Instance()
	{
		return instance;
	}

	public void RefreshItems(string[] consumableSkus, string[] nonconsumableSkus, string[] subscriptionSkus, string[] samsungSkusMap)
	{
		AddItems(consumableSkus);
		AddItems(nonconsumableSkus);
		AddItems(subscriptionSkus);
		SmartIAPListener.itemDataError = false;
		SmartIAPListener.itemDataValid = true;
	}

	public SmartIAPItem GetItemInfo(string sku)
	{
		SmartIAPItem item;
		items.TryGetValue(sku, out item);
		return item;
	}

	public void Purchase(string sku, string developerPayload)
	{
		SmartIAPListener.RaisePurchaseEvent(SmartIAPListener.IAPEventStatus.Failed, sku, "billing is not available", null);
	}

	private void AddItems(string[] skus)
	{
		if (skus == null)
		{
			return;
		}
		foreach (string sku in skus)
		{
			items[sku] = new SmartIAPItem { title = sku, currency = string.Empty, formattedPrice = string.Empty };
		}
	}
}
