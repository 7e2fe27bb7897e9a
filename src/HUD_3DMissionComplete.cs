using UnityEngine;

/// <summary>
/// The mission-complete HUD element: showing it plays its timeline's Show range, and SequenceComplete is set once
/// that has played.
/// </summary>
public class HUD_3DMissionComplete : HUD_TimelineController
{
	public bool SequenceComplete;

	/// <summary>The element that the HUD manager shows as HUD_MissionComplete.</summary>
	public static HUD_3DMissionComplete Instance
	{
		get { return HUDManager.GetHUDElementComponent<HUD_3DMissionComplete>("HUD_MissionComplete"); }
	}

	public override void Show(bool bShow = true)
	{
		SequenceComplete = false;
		base.Show(bShow);
	}

	public override void Update()
	{
		base.Update();
		ZALVATIA.TimelineController timeline = GetComponent<ZALVATIA.TimelineController>();
		if (IsShowing && (timeline == null || timeline.ActiveRange == null))
		{
			SequenceComplete = true;
		}
	}
}
