using System;

/// <summary>
/// A map plot the player owns, as the server sends it: the building on it (ExternalID, 0 when
/// empty) and the times of its current upgrade.
/// </summary>
public class MetaPlot
{
	public int ID;
	public int ExternalID;
	public ServerTime TimeStartedUpgrade;
	public ServerTime TimeTillUpgrade;
	public bool RewardTaken;
	public bool Bust;

	public bool IsBuilding()
	{
		return ExternalID != 0 && (TimeTillUpgrade == null || TimeTillUpgrade.IsInTheFuture());
	}
}
