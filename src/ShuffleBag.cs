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

	public T NextItem()
	{
		throw new NotImplementedException();
	}
}
