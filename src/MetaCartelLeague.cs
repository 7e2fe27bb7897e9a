using System;
using System.Collections.Generic;

/// <summary>
/// The cartel's league: its index and its member cartels.
/// </summary>
public class MetaCartelLeague
{
	public int LeagueIndex;
	public List<MetaCartelLBSlot> Members;

	/// <summary>
	/// Orders the members by trophies, most first.
	/// </summary>
	public void Sort()
	{
		Members.Sort((a, b) => b.Trophies.CompareTo(a.Trophies));
	}
}
