// Stand-in for the SmartIAP store-billing plugin's scene component that holds the product ids; as the
// plugin's agent does when the scene starts, it asks the store for its items.
using UnityEngine;

public class SmartIAPAgent : MonoBehaviour
{
	public string[] consumableProductSkus;
	public string[] nonconsumableProductSkus;
	public string[] subscriptionProductSkus;
	public string[] samsungSkusMap;

	void Start()
	{
		SmartIAP.Instance().RefreshItems(consumableProductSkus, nonconsumableProductSkus, subscriptionProductSkus, samsungSkusMap);
	}
}
