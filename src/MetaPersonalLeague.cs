using System;
using System.Collections.Generic;

/// <summary>
/// The player's league: its index and its members.
/// </summary>
public class MetaPersonalLeague
{
	public int LeagueIndex;
	public List<MetaPersonalLBSlot> Members;

	/// <summary>
	/// Orders the members by trophies, most first.
	/// </summary>
	public void Sort()
	{
		Members.Sort((a, b) => b.Trophies.CompareTo(a.Trophies));
	}
}
