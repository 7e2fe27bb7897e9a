using System;

/// <summary>
/// A chest or tribute on the map, as the server sends it, with its rewards and the time it opens.
/// </summary>
public class MetaChest
{
	/// <summary>
	/// The gold commodity (ProfileManager.Gold): a chest pays gold, a tribute asks for cards.
	/// </summary>
	private const int GoldExternalID = 18000;

	public int ID;
	public MetaID InternalID;
	public ServerTime ActiveTime;
	public string[] Rewards;

	public bool IsChest()
	{
		return Rewards != null && Rewards.Length > 0 && MonoSingletonAuto<CardDefinitionManager>.Instance.FriendlyIDToExternalID(Rewards[0]) == GoldExternalID;
	}
}
