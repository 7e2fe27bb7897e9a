using System;
using System.Collections.Generic;

/// <summary>
/// A bag of weighted items drawn at random.
/// </summary>
public class ShuffleBag<T>
{
	private List<KeyValuePair<T, int>> items = new List<KeyValuePair<T, int>>();

	public void Add(T item, int weight)
	{
		items.Add(new KeyValuePair<T, int>(item, weight));
	}

	/// <summary>
	/// Draws an item with a chance in proportion to its weight.
	/// </summary>
	public T NextItem()
	{
		int total = 0;
		foreach (KeyValuePair<T, int> item in items)
		{
			total += item.Value;
		}
		int pick = ZALVATIA.Utils.RandomInt(total);
		foreach (KeyValuePair<T, int> item in items)
		{
			pick -= item.Value;
			if (pick < 0)
			{
				return item.Key;
			}
		}
		return default(T);
	}
}
