/// <summary>
/// Logging by channel.
/// </summary>
public static class Dbg
{
	public enum Channel
	{
		UI
	}

	public static void LogError(string message, Channel channel)
	{
		UnityEngine.Debug.LogError(message);
	}
}
