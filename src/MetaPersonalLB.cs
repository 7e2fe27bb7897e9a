/// <summary>
/// The player leaderboard: the top 50, the rows around the player and the player's position.
/// </summary>
public class MetaPersonalLB
{
	public MetaPersonalLBSlot[] Top50;
	public MetaPersonalLBSlot[] AroundUs;
	public int OurPosition;
}
