/*
 * Made before a server request that can award cards (after ProfileManager.SnapshotCards);
 * GatherRewards then returns the cards the request added.
 */
using System;
using System.Collections.Generic;

public class RewardCardHelper
{
	public List<MetaCard> GatherRewards()
	{
		throw new NotImplementedException();
	}
}
