// Stand-in for the SmartIAP store-billing plugin's listener: item-data flags, store name and the purchase event.
public class SmartIAPListener
{
	public enum IAPEventStatus
	{
		Completed,
		Cancelled,
		Failed
	}

	public delegate void PurchaseEventHandler(IAPEventStatus status, string sku, string errorText, SmartIAPReceipt receipt);

	public static bool itemDataValid;

	public static bool itemDataError;

	public static string StoreName = string.Empty;

	public static event PurchaseEventHandler onPurchaseEvent;

	internal static void RaisePurchaseEvent(IAPEventStatus status, string sku, string errorText, SmartIAPReceipt receipt)
	{
		if (onPurchaseEvent != null)
		{
			onPurchaseEvent(status, sku, errorText, receipt);
		}
	}
}
