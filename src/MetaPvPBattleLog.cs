/// <summary>
/// One attack on the player's bases, as the server sends it.
/// </summary>
public class MetaPvPBattleLog
{
	public ServerTime TimeStamp;
	public string[] RewardDelta;
	public bool Defeated;
}
