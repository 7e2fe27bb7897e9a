/// <summary>
/// The server's answer to Connect: whether, and when, it goes down for maintenance.
/// </summary>
public class MetaConnectData
{
	public bool ScheduleDown;
	public ServerTime DownDateTime;
	public ServerTime UpDateTime;
}
