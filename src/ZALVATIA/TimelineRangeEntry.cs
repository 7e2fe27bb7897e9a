namespace ZALVATIA
{
	/// <summary>
	/// The range a TimelineController is playing.
	/// </summary>
	public class TimelineRangeEntry
	{
		public string identifier;
	}
}
