/*
 * Job list screen (mode jobListV2).
 */
using System;
using UnityEngine;

public sealed class MenuMode_JobList_v2 : MenuMode
{
	public static bool GetHasRewardsToBeCollected()
	{
		throw new NotImplementedException();
	}
}
