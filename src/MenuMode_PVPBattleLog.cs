/*
 * PVP battle log screen (mode pvpBattleLog); viewFrom is the time from which attacks are shown.
 */
using System;
using UnityEngine;

public sealed class MenuMode_PVPBattleLog : MenuMode
{
	public static ServerTime viewFrom;
}
