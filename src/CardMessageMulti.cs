using System;
using System.Collections.Generic;

/// <summary>
/// A request to the server with values: each argument (a string, int or MetaID, or an array of
/// them) is appended, in the order given, to Strs, Ints or MIDs by its type.
/// </summary>
public class CardMessageMulti : CardMessageRequest
{
	public string[] Strs;
	public int[] Ints;
	public string[] MIDs;

	public CardMessageMulti(params object[] values)
	{
		List<string> strs = new List<string>();
		List<int> ints = new List<int>();
		List<string> mids = new List<string>();
		foreach (object value in values)
		{
			if (value is int[])
			{
				ints.AddRange((int[])value);
			}
			else if (value is int)
			{
				ints.Add((int)value);
			}
			else if (value is MetaID[])
			{
				foreach (MetaID id in (MetaID[])value)
				{
					mids.Add((string)id);
				}
			}
			else if (value is MetaID || value == null)
			{
				mids.Add((string)(MetaID)value);
			}
			else if (value is string[])
			{
				strs.AddRange((string[])value);
			}
			else if (value is string)
			{
				strs.Add((string)value);
			}
			else
			{
				throw new ArgumentException("CardMessageMulti takes strings, ints and MetaIDs: " + value.GetType());
			}
		}
		Strs = strs.ToArray();
		Ints = ints.ToArray();
		MIDs = mids.ToArray();
	}
}
