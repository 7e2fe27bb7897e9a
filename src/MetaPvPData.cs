/// <summary>
/// The player's PvP state, as the server sends it.
/// </summary>
public class MetaPvPData
{
	public ServerTime ShieldTime;
}
