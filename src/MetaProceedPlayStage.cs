/// <summary>
/// The server's answer to a request to play a stage or attack a base.
/// </summary>
public class MetaProceedPlayStage
{
	public int ShuffleCost;
	public bool GoodToGo;
}
