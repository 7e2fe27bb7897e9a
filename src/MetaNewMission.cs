/// <summary>
/// One mission offered to the player, as the server sends it.
/// </summary>
public class MetaNewMission
{
	public string UID;
	public string Name;
	public string LevelName;
	public string Location;
	public string Description;
	public MetaMissionType MissionType;
	public float TargetValue;
	public float TimeLimit;
	public bool Boss;
	public bool Cartel;
	public int EntryGoldCost;
	public ServerTime StartTime;
	public ServerTime EndTime;
	public string[] EnemyProfile;
}
