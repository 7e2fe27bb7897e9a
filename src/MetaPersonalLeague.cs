using System;
using System.Collections.Generic;

/// <summary>
/// The player's league: its index and its members.
/// </summary>
public class MetaPersonalLeague
{
	public int LeagueIndex;
	public List<MetaPersonalLBSlot> Members;

	public void Sort()
	{
		throw new NotImplementedException();
	}
}
