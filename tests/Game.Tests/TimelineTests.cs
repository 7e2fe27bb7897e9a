/*
 * Builds timeline controllers in code and plays a named range over engine frames, checking time,
 * the thread's animated position, end events, range callbacks, looping and half speed under a
 * parent TimeModifier. Each test creates the TimeManager before any timeline exists.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZALVATIA;

public class TimelineTests : EngineReset
{
	// A controller with one thread that moves along x from 0 to 10 over its first second, a range
	// "Pulse" over that second and an event "Event:End" at its end, as a timeline prefab holds them.
	private static TimelineController MakeTimeline(Transform parent)
	{
		TimelineController controller = new GameObject("Timeline Controller").AddComponent<TimelineController>();
		controller.transform.parent = parent;
		// The controller runs to 2 s, but the Pulse range ends at 1 s, so play stops there.
		controller.endTime = 2f;
		TimelineThread thread = new GameObject("Thread").AddComponent<TimelineThread>();
		thread.transform.parent = controller.transform;
		thread.inheritMethod = TimeModifier.InheritMethods.FromStart;
		TimelineAnimationProperty property = new TimelineAnimationProperty();
		property.propertyName = "localPosition";
		property.propertyObject = thread.transform;
		// One curve from 0 to 10 over one second; it drives the thread's localPosition.x, as the
		// assertions read.
		property.curves = new[] { new TimelineAnimationCurve { curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 10f)) } };
		controller.threadAnimations = new[] { new TimelineThreadAnimation { animationProperties = new[] { property }, startTime = 0f, endTime = 2f } };
		TimelineRange range = new GameObject("Pulse").AddComponent<TimelineRange>();
		range.transform.parent = controller.transform;
		range.endTime = 1f;
		TimelineEvent end = new GameObject("Event:End").AddComponent<TimelineEvent>();
		end.transform.parent = controller.transform;
		end.time = 1f;
		return controller;
	}

	[Fact]
	public void RangePlaysOverFramesFiresItsEndEventAndRunsAtHalfSpeedUnderAHalfTimeModifier()
	{
		TimeManager.Create();
		TimelineController controller = MakeTimeline(null);
		TimeModifier slowParent = new GameObject("Slow").AddComponent<TimeModifier>();
		slowParent.TimeScale = 0.5f;
		TimelineController slow = MakeTimeline(slowParent.transform);
		List<string> fired = new List<string>();
		int rangeCalls = 0;
		controller.EventCallback = data =>
		{
			// Records the controller's time when each event fires and whether the active range has
			// already cleared at that moment.
			fired.Add(data.TimelineEvent.name + " at " + controller.Time + (controller.ActiveRange == null ? ", range over" : ""));
			return TimelineEventCallbackData.ReturnType.Continue;
		};
		controller.RangeCallback = data => rangeCalls++;
		// An unknown range identifier is refused with false, and nothing starts playing.
		Assert.False(controller.PlayRange("Missing"));
		Assert.True(controller.PlayRange("Pulse"));
		Assert.True(slow.PlayRange("Pulse"));

		for (int i = 0; i < 5; i++)
		{
			PlayerLoop.RunFrame(0.1f);
		}
		Transform thread = controller.transform.Find("Thread");
		// The first frame after the time modifiers appear passes no time: 4 frames of 0.1 s played
		Assert.Equal(0.4f, controller.Time, 4);
		// Keyframes built from time and value get flat tangents, so at t = 0.4 the curve gives 10
		// x (3t² - 2t³) = 10 x (0.48 - 0.128) = 3.52, not 4.
		Assert.Equal(3.52f, thread.localPosition.x, 3);
		Assert.Equal("Pulse", controller.ActiveRange.identifier);
		Assert.Equal(controller.Time * 0.5f, slow.Time, 4);
		Assert.Empty(fired);

		for (int i = 0; i < 10; i++)
		{
			PlayerLoop.RunFrame(0.1f);
		}
		// Time stops exactly at the range end. The end event fires once, after the active range
		// has already cleared.
		Assert.Equal(1f, controller.Time);
		Assert.Null(controller.ActiveRange);
		Assert.Equal(10f, thread.localPosition.x, 3);
		Assert.Equal(new[] { "Event:End at 1, range over" }, fired);
		int callsAtEnd = rangeCalls;
		Assert.Equal(11, callsAtEnd);
		// Of 15 frames, 14 passed time: 1.4 s at scale 0.5 is 0.7, so the slow copy is still
		// mid-range.
		Assert.Equal(0.7f, slow.Time, 4);

		// An ended range adds no time, events or range calls on later frames.
		PlayerLoop.RunFrame(0.1f);
		Assert.Equal(1f, controller.Time);
		Assert.Equal(callsAtEnd, rangeCalls);
		Assert.Single(fired);
	}

	[Fact]
	public void LoopingRangeWrapsToItsStartAndFiresItsEndEventEachPass()
	{
		TimeManager.Create();
		TimelineController controller = MakeTimeline(null);
		int ends = 0;
		controller.EventCallback = data =>
		{
			ends++;
			return TimelineEventCallbackData.ReturnType.Continue;
		};
		// Twenty-five of the 26 frames pass time, 2.5 s in all. The loop crosses the 1 s end
		// twice, so two end events fire and time wraps back inside [0, 1].
		controller.PlayRange("Pulse", TimelineRange.EndAction.Loop);

		for (int i = 0; i < 26; i++)
		{
			PlayerLoop.RunFrame(0.1f);
		}
		Assert.Equal("Pulse", controller.ActiveRange.identifier);
		Assert.InRange(controller.Time, 0f, 1f);
		Assert.Equal(2, ends);
	}
}
