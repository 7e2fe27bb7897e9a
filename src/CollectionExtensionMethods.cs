using System;
using System.Collections.Generic;

/// <summary>
/// Extension methods on lists and arrays.
/// </summary>
public static class CollectionExtensionMethods
{
	/// <summary>
	/// Adds item unless the list already contains it.
	/// </summary>
	public static void AddUnique<T>(this List<T> list, T item)
	{
		if (!list.Contains(item))
		{
			list.Add(item);
		}
	}

	/// <summary>
	/// Removes the item at index and returns it.
	/// </summary>
	public static T Pop<T>(this List<T> list, int index)
	{
		T item = list[index];
		list.RemoveAt(index);
		return item;
	}

	/// <summary>
	/// Removes the last item and returns it.
	/// </summary>
	public static T Pop<T>(this List<T> list)
	{
		return list.Pop(list.Count - 1);
	}

	/// <summary>
	/// Removes an item picked at random and returns it.
	/// </summary>
	public static T PopRandom<T>(this List<T> list)
	{
		return list.Pop(ZALVATIA.Utils.RandomInt(list.Count));
	}

	/// <summary>
	/// The index of the first item from startIndex on that matches, or -1.
	/// </summary>
	public static int FindIndex<T>(this IList<T> list, int startIndex, Predicate<T> match)
	{
		for (int i = startIndex; i < list.Count; i++)
		{
			if (match(list[i]))
			{
				return i;
			}
		}
		return -1;
	}
}
