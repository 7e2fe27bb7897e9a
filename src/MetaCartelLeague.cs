using System;
using System.Collections.Generic;

/// <summary>
/// The cartel's league: its index and its member cartels.
/// </summary>
public class MetaCartelLeague
{
	public int LeagueIndex;
	public List<MetaCartelLBSlot> Members;

	public void Sort()
	{
		throw new NotImplementedException();
	}
}
