/// <summary>
/// The sound of one mission location: its ambience event and music (empty when none).
/// </summary>
public class ActionStageLocationInfo
{
	public string locationAmbience;
	public string locationMusic;
}
