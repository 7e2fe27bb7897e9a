/// <summary>
/// The cartel leaderboard: the top 50, the rows around the player's cartel and its position.
/// </summary>
public class MetaCartelLB
{
	public MetaCartelLBSlot[] Top50;
	public MetaCartelLBSlot[] AroundUs;
	public int OurPosition;
}
