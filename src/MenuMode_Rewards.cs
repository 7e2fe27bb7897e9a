/*
 * Reward cards screen (mode rewards), shown after a completed mission when reward cards wait.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Rewards : MenuMode
{
	public static bool GetHasRewardCardsToShow()
	{
		throw new NotImplementedException();
	}
}
