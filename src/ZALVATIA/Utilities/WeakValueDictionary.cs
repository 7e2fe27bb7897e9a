using System.Collections.Generic;

namespace ZALVATIA.Utilities
{
	/// <summary>
	/// A dictionary that holds its values by weak reference: a value that has been collected
	/// counts as absent.
	/// </summary>
	public class WeakValueDictionary<TKey, TValue> where TValue : class
	{
		private Dictionary<TKey, WeakReference<TValue>> dictionary = new Dictionary<TKey, WeakReference<TValue>>();

		public void Add(TKey key, TValue value)
		{
			dictionary[key] = new WeakReference<TValue>(value);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			WeakReference<TValue> reference;
			if (dictionary.TryGetValue(key, out reference))
			{
				value = reference.Target;
				if (value != null)
				{
					return true;
				}
				dictionary.Remove(key);
			}
			value = null;
			return false;
		}
	}
}
