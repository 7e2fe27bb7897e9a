/*
 * Jobs screen (mode jobs): the briefing of one mission, given by SetMissionData before entry.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Jobs : MenuMode
{
	public void SetMissionData(MissionData missionData)
	{
		throw new NotImplementedException();
	}
}
