// Stand-in for the Facebook Unity SDK's FB class: never logged in.
public static class FB
{
	public static bool IsLoggedIn
	{
		get { return false; }
	}

	public static string UserId
	{
		get { return string.Empty; }
	}
}
