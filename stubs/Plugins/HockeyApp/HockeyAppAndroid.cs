// Stand-in for the HockeyApp Android crash-reporting plugin: keeps the player id, reports nothing.
public static class HockeyAppAndroid
{
	public static string playerID;
}
