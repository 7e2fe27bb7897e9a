using System;
using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// Plays a timeline: its TimelineThread children are animated at the controller's time, named
	/// ranges (TimelineRange) are played, and events, ranges and threads report through callbacks.
	/// </summary>
	public class TimelineController : MonoBehaviour
	{
		public float startTime;
		public float endTime;

		public Func<TimelineEventCallbackData, TimelineEventCallbackData.ReturnType> EventCallback;
		public Action<TimelineRangeCallbackData> RangeCallback;
		public Func<TimelineThreadCallbackData, bool> ThreadCallback;

		public float Time
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public TimelineRangeEntry ActiveRange
		{
			get { throw new NotImplementedException(); }
		}

		public bool PlayRange(string identifier, bool flushQueue = true)
		{
			throw new NotImplementedException();
		}

		public bool PlayRange(string identifier, TimelineRange.EndAction endAction, bool flushQueue = true)
		{
			throw new NotImplementedException();
		}

		public TimeModifier GetTimeModifierComponent()
		{
			throw new NotImplementedException();
		}

		public TimelineThreadAnimation GetThreadAnimation(int threadID)
		{
			throw new NotImplementedException();
		}

		public TimelineThreadAnimation ValidateThreadID(ref int threadID, TimelineThread thread)
		{
			throw new NotImplementedException();
		}

		public void Update()
		{
			throw new NotImplementedException();
		}
	}
}
