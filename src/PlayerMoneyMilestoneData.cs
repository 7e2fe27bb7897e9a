using System;
using LitJson;

/// <summary>
/// The player money milestones table, loaded at boot.
/// </summary>
public static class PlayerMoneyMilestoneData
{
	static JsonData milestones;

	public static void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("PlayerMoneyMilestones.JSON", (data) =>
		{
			try
			{
				milestones = JsonMapper.ToObject(data);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		});
	}
}
