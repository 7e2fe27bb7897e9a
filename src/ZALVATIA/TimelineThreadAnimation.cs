using System;

namespace ZALVATIA
{
	/// <summary>
	/// The baked animation of one thread: its animated properties and the time span it is shown in.
	/// </summary>
	[Serializable]
	public class TimelineThreadAnimation
	{
		public TimelineAnimationProperty[] animationProperties;
		public float startTime;
		public float endTime;
		public bool isHidden;
	}
}
