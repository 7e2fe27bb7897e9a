/// <summary>
/// What a PvP stage card holds in its first data field (JSON).
/// </summary>
public class MetaPvPDataStruct
{
	public int F;
}
