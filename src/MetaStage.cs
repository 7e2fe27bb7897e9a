/// <summary>
/// The player's record on one stage of a mission, as the server sends it.
/// </summary>
public class MetaStage
{
	public int Completed;
	public int Played;
	public int Score;
	public int Won;
}
