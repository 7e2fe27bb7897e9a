/// <summary>
/// The pending results of a played stage, as the server sends them.
/// </summary>
public class MetaStageResults
{
	public string UID;
}
