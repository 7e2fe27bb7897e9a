namespace ZALVATIA
{
	/// <summary>
	/// What a TimelineController hands its RangeCallback while a range plays.
	/// </summary>
	public class TimelineRangeCallbackData
	{
	}
}
