// Stand-in for the SmartIAP store-billing plugin's scene component that holds the product ids.
using UnityEngine;

public class SmartIAPAgent : MonoBehaviour
{
	public string[] consumableProductSkus;

	public string[] nonconsumableProductSkus;

	public string[] subscriptionProductSkus;

	public string[] samsungSkusMap;
}
