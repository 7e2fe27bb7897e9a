using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZALVATIA;

/// <summary>Level flow, second part: HUD timeline ranges, level exit, mission choice to results.</summary>
public class LevelFlowTests2 : EngineReset
{
	static void AddRange(TimelineController timeline, string name, float start, float end)
	{
		TimelineRange range = new GameObject(name).AddComponent<TimelineRange>();
		range.transform.parent = timeline.transform;
		range.startTime = start;
		range.endTime = end;
	}

	[Fact]
	public void TheHudManagerShowsAndHidesATimelineHudThroughItsRanges()
	{
		TimeManager.Create();
		new GameObject("HUDManager").AddComponent<HUDManager>();
		GameObject element = new GameObject("HUD_LevelTimer");
		element.AddComponent<HUD_TimelineController>();
		TimelineController timeline = element.AddComponent<TimelineController>();
		timeline.endTime = 2.0f;
		AddRange(timeline, "Show", 0.0f, 0.5f);
		AddRange(timeline, "Hide", 1.0f, 1.5f);
		GameObject plain = new GameObject("HUD_Plain");
		plain.AddComponent<HUD_TimelineController>();
		PlayerLoop.RunFrame(0.1f);

		HUDManager.Show("HUD_LevelTimer", true);
		Assert.Equal("Show", timeline.ActiveRange.identifier);
		PlayerLoop.RunFrame(0.25f);
		Assert.Equal(0.25f, timeline.Time, 3);
		Assert.True(HUDManager.isShowing("HUD_LevelTimer"));

		HUDManager.Hide("HUD_LevelTimer");
		Assert.Equal("Hide", timeline.ActiveRange.identifier);
		Assert.Equal(1.0f, timeline.Time, 3);
		Assert.False(HUDManager.isShowing("HUD_LevelTimer"));

		// An element without a timeline shows and hides all the same.
		HUDManager.Show("HUD_Plain", true);
		Assert.True(HUDManager.isShowing("HUD_Plain"));
	}
}
