/*
 * Drives a timeline from this object's children: each Update advances the time by the
 * TimeModifier's DeltaTime, re-animates the TimelineThread children that belong to this
 * controller, queues every TimelineEvent the play head passed, and reports them through
 * EventCallback last. PlayRange seeks to a named TimelineRange's start, and that range's end then
 * either loops back or holds and stops play. RangeCallback runs on each playing update while a
 * range is active. Setting Time or starting a range resumes play after a hold.
 */
using System;
using System.Collections.Generic;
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
		public TimelineThreadAnimation[] threadAnimations = new TimelineThreadAnimation[0];		// Baked animation of each thread, indexed by thread ID

		public Func<TimelineEventCallbackData, TimelineEventCallbackData.ReturnType> EventCallback;
		public Action<TimelineRangeCallbackData> RangeCallback;
		public Func<TimelineThreadCallbackData, bool> ThreadCallback;

		private float time;
		private bool playing = true;								// Without a range the whole timeline plays once and holds at endTime
		private TimelineRangeEntry activeRange;
		private TimelineRange activeTimelineRange;
		private TimelineRange.EndAction activeEndAction;
		private TimeModifier timeModifier;
		private List<TimelineEvent> eventQueue = new List<TimelineEvent>();		// Events passed in this update, still to be reported

		public float Time
		{
			get { return time; }
			set
			{
				// The active range is kept, so a seek can land outside it; the next Update still
				// plays against that range's bounds.
				playing = true;
				SetTime(value, true);
			}
		}

		public TimelineRangeEntry ActiveRange
		{
			get { return activeRange; }
		}

		public bool PlayRange(string identifier, bool flushQueue = true)
		{
			TimelineRange range = FindRange(identifier);
			// False when no child range has the name; the range's own endAction is used.
			return range != null && PlayRange(range, range.endAction, flushQueue);
		}

		public bool PlayRange(string identifier, TimelineRange.EndAction endAction, bool flushQueue = true)
		{
			TimelineRange range = FindRange(identifier);
			return range != null && PlayRange(range, endAction, flushQueue);
		}

		private bool PlayRange(TimelineRange range, TimelineRange.EndAction endAction, bool flushQueue)
		{
			if (flushQueue)
			{
				// Clearing drops events already passed in this update but not yet reported, for
				// example when a range is started from inside EventCallback.
				eventQueue.Clear();
			}
			activeRange = new TimelineRangeEntry();
			activeRange.identifier = range.name;
			activeTimelineRange = range;
			activeEndAction = endAction;
			playing = true;
			SetTime(range.startTime, true);
			return true;
		}

		private TimelineRange FindRange(string identifier)
		{
			// Inactive children are searched too, and on duplicate names the first match wins.
			foreach (TimelineRange range in GetComponentsInChildren<TimelineRange>(true))
			{
				if (range.name == identifier)
				{
					return range;
				}
			}
			return null;
		}

		public TimeModifier GetTimeModifierComponent()
		{
			if (timeModifier == null)
			{
				timeModifier = gameObject.GetOrAddComponent<TimeModifier>();
			}
			return timeModifier;
		}

		public TimelineThreadAnimation GetThreadAnimation(int threadID)
		{
			return (threadID >= 0 && threadID < threadAnimations.Length) ? threadAnimations[threadID] : null;
		}

		public TimelineThreadAnimation ValidateThreadID(ref int threadID, TimelineThread thread)
		{
			return GetThreadAnimation(threadID);
		}

		private void Start()
		{
			// Only raises the time without animating; threads are first animated on the next
			// Update or seek.
			if (activeRange == null && time < startTime)
			{
				time = startTime;
			}
		}

		public void Update()
		{
			if (!playing)
			{
				return;
			}
			TimeModifier modifier = GetTimeModifierComponent();
			modifier.CalculateValues();
			float rangeStart = (activeTimelineRange != null) ? activeTimelineRange.startTime : startTime;
			float rangeEnd = (activeTimelineRange != null) ? activeTimelineRange.endTime : endTime;
			bool loop = activeTimelineRange != null && activeEndAction == TimelineRange.EndAction.Loop;
			float newTime = time + modifier.DeltaTime;
			// Example: range 2 to 6, time 5.5, delta 1.0 gives newTime 6.5, so events in [5.5, 6]
			// are queued, including any at exactly 6.
			bool ended = newTime >= rangeEnd;
			QueueEvents(time, Mathf.Min(newTime, rangeEnd), ended);
			if (ended)
			{
				if (loop && rangeEnd > rangeStart)
				{
					// Continuing the example: 2 + (0.5 % 4) = 2.5, and events in [2, 2.5) are
					// queued after those before the wrap. Whole loops skipped by a large delta
					// queue no events; a zero-length range holds instead.
					newTime = rangeStart + (newTime - rangeEnd) % (rangeEnd - rangeStart);
					QueueEvents(rangeStart, newTime, false);
				}
				else
				{
					newTime = rangeEnd;
					playing = false;
				}
			}
			SetTime(newTime, false);
			if (activeRange != null && RangeCallback != null)
			{
				// It is also called on the update that ends a hold, before the range is cleared
				// below.
				RangeCallback(new TimelineRangeCallbackData());
			}
			if (!playing)
			{
				activeRange = null;
				activeTimelineRange = null;
			}
			FireEvents();
		}

		private void SetTime(float value, bool isSeeking)
		{
			time = value;
			foreach (TimelineThread thread in GetComponentsInChildren<TimelineThread>(true))
			{
				// Threads under a nested controller are left to that controller.
				if (thread.GetTimelineController() == this)
				{
					thread.Animate(time, isSeeking);
				}
			}
		}

		// Queues the events from 'from' up to 'to' ('to' itself only when play reaches the end there), in time order.
		private void QueueEvents(float from, float to, bool includeEnd)
		{
			int first = eventQueue.Count;
			foreach (TimelineEvent timelineEvent in GetComponentsInChildren<TimelineEvent>(true))
			{
				if (timelineEvent.time >= from && (timelineEvent.time < to || (includeEnd && timelineEvent.time == to)))
				{
					eventQueue.Add(timelineEvent);
				}
			}
			// Only the newly added part is sorted, so events from before a loop wrap stay ahead of
			// those after it.
			eventQueue.Sort(first, eventQueue.Count - first, Comparer<TimelineEvent>.Create((a, b) => a.time.CompareTo(b.time)));
		}

		private void FireEvents()
		{
			while (eventQueue.Count > 0)
			{
				TimelineEvent timelineEvent = eventQueue[0];
				// Removing before the callback means a callback that seeks or starts a range
				// cannot make this event fire again.
				eventQueue.RemoveAt(0);
				if (EventCallback != null && EventCallback(new TimelineEventCallbackData(this, timelineEvent, TimelineEventCallbackData.Type.Event)) == TimelineEventCallbackData.ReturnType.TimeModified)
				{
					eventQueue.Clear();			// The callback has moved the time: what was passed before no longer happens
				}
			}
		}
	}
}
