using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The missions table, loaded at boot from the master list, from which the available missions
/// (ProfileManager.missions) are built.
/// </summary>
public static class MetaMissionsGlobalManager
{
	static List<MetaNewMission> masterMissions = new List<MetaNewMission>();

	public static void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistMissions.JSON", (data) =>
		{
			try
			{
				masterMissions = JsonMapper.ToObject<List<MetaNewMission>>(data);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		});
	}

	public static void BuildData()
	{
		MonoSingletonAuto<ProfileManager>.Instance.missions = new List<MetaNewMission>(masterMissions);
	}
}
