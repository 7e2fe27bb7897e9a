using System;

/// <summary>
/// A chest or tribute on the map, as the server sends it, with its rewards and the time it opens.
/// </summary>
public class MetaChest
{
	public int ID;
	public MetaID InternalID;
	public ServerTime ActiveTime;
	public string[] Rewards;

	public bool IsChest()
	{
		throw new NotImplementedException();
	}
}
