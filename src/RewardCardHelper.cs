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
		// New cards, then the amounts that commodity, ability, jigsaw and access cards gained.
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		List<MetaCard> rewards = new List<MetaCard>(profileManager.NewCards);
		rewards.AddRange(profileManager.DeltaCards().FindAll(card => card.GetValue() > 0));
		return rewards;
	}
}
