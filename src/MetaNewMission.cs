/// <summary>
/// One mission offered to the player, as the server sends it.
/// </summary>
public class MetaNewMission
{
}
