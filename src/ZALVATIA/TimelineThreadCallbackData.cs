namespace ZALVATIA
{
	/// <summary>
	/// What a TimelineController hands its ThreadCallback when a thread comes into or leaves its
	/// time range.
	/// </summary>
	public class TimelineThreadCallbackData
	{
		/// <summary>TimelineThread casts 0 when the thread activates and 1 when it deactivates.</summary>
		public enum CallbackTypes
		{
			Activate = 0,
			Deactivate = 1
		}

		public TimelineController timelineController;
		public TimelineThreadAnimation threadAnimation;
		public CallbackTypes callbackType;

		public TimelineThreadCallbackData(TimelineController timelineController, TimelineThreadAnimation threadAnimation, CallbackTypes callbackType)
		{
			this.timelineController = timelineController;
			this.threadAnimation = threadAnimation;
			this.callbackType = callbackType;
		}
	}
}
