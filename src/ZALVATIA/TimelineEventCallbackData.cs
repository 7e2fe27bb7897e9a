namespace ZALVATIA
{
	/// <summary>
	/// What a TimelineController hands its EventCallback when the play head passes a TimelineEvent.
	/// </summary>
	public class TimelineEventCallbackData
	{
		public enum Type
		{
			Event
		}

		public enum ReturnType
		{
			Continue,
			TimeModified
		}

		public TimelineController TimelineController { get; private set; }
		public TimelineEvent TimelineEvent { get; private set; }
		public Type EventType { get; private set; }

		public TimelineEventCallbackData(TimelineController timelineController, TimelineEvent timelineEvent, Type eventType)
		{
			TimelineController = timelineController;
			TimelineEvent = timelineEvent;
			EventType = eventType;
		}
	}
}
