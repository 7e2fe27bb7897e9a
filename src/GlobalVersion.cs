/// <summary>
/// Holds the build version as one fixed string, readable from anywhere.
/// </summary>
public static class GlobalVersion
{
	public static readonly string Version = "25634";
}
