/// <summary>
/// Debug helpers.
/// </summary>
public static class Log
{
	public static void DebugBreak()
	{
		UnityEngine.Debug.Break();
	}
}
