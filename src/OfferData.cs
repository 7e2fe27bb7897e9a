/*
 * Holds one offer's server-defined settings together with cached derived forms: the trigger and
 * display expressions each joined into a single string, and offerItems tallied into per-item
 * counts. Each cache is built on its first call and returned unchanged after that.
 */
using System;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class OfferData
{
	public string friendlyID;

	public string uid;

	public string triggerPoint;

	public string[] triggerExpression;

	public string[] displayExpression;

	public int timeFrame;

	public string contentID;

	public int activeTimeMinutes;

	public int storageKey;

	public string[] offerItems;

	public string[] offerItemsDisplay;

	public string[] offerItemTextOverrides;

	public string iapID;

	public string analyticsID;

	private string resolvedTriggerExpression;

	private string resolvedDisplayExpression;

	private Dictionary<string, int> offerItemCounts;

	public bool CanTrigger(string activePoint)
	{
		// Substring match, so triggerPoint "Shop" also matches an activePoint of "ShopOpen".
		return activePoint.Contains(triggerPoint);
	}

	public string TriggerExpression()
	{
		if (resolvedTriggerExpression != null)
		{
			return resolvedTriggerExpression;
		}
		StringBuilder stringBuilder = new StringBuilder();
		string[] array = triggerExpression;
		// Each token is followed by a space, e.g. ["level", ">", "3"] gives "level > 3 ".
		foreach (string value in array)
		{
			stringBuilder.Append(value);
			stringBuilder.Append(" ");
		}
		resolvedTriggerExpression = stringBuilder.ToString();
		return resolvedTriggerExpression;
	}

	public string DisplayExpression()
	{
		if (resolvedDisplayExpression != null)
		{
			return resolvedDisplayExpression;
		}
		StringBuilder stringBuilder = new StringBuilder();
		string[] array = displayExpression;
		foreach (string value in array)
		{
			stringBuilder.Append(value);
			stringBuilder.Append(" ");
		}
		resolvedDisplayExpression = stringBuilder.ToString();
		return resolvedDisplayExpression;
	}

	public IDictionary<string, int> OfferItemCounts()
	{
		if (offerItemCounts == null)
		{
			offerItemCounts = new Dictionary<string, int>(offerItems.Length);
			string[] array = offerItems;
			// Repeats are counted, e.g. ["gem", "gem", "coin"] gives gem 2 and coin 1.
			foreach (string key in array)
			{
				if (!offerItemCounts.ContainsKey(key))
				{
					offerItemCounts[key] = 0;
				}
				offerItemCounts[key]++;
			}
		}
		return offerItemCounts;
	}
}
