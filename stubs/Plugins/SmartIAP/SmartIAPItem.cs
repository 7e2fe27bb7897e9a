// Stand-in for the SmartIAP store-billing plugin's item data.
public class SmartIAPItem
{
	public float price;

	public string currency;

	public string formattedPrice;

	public string title;
}
