// Stand-in for the SmartIAP store-billing plugin's purchase receipt.
using System;

public class SmartIAPReceipt
{
	public string sku;

	public DateTime? purchaseTime;

	public string orderId;

	public string purchaseToken;

	public string purchaseState;

	public string packageName;

	public string originalJson;

	public string developerPayload;

	public string data;
}
