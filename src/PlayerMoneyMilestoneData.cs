using System;

/// <summary>
/// The player money milestones table, loaded at boot.
/// </summary>
public static class PlayerMoneyMilestoneData
{
	public static void LoadData()
	{
		throw new NotImplementedException();
	}
}
