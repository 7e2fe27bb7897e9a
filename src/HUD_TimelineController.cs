using System;
using UnityEngine;

/// <summary>
/// The base of the HUD elements that a timeline animates: showing and hiding play its ranges,
/// and a delayed show or hide runs once delayCount has counted down.
/// </summary>
public class HUD_TimelineController : HUD_ElementBase
{
	public virtual void Update()
	{
		if (delayCount > 0.0f)
		{
			delayCount -= Time.deltaTime;
			if (delayCount <= 0.0f)
			{
				delayCount = 0.0f;
				Show(afterDelayShow);
			}
		}
	}

	public override void Show(bool bShow = true)
	{
		base.Show(bShow);
		PlayRange(bShow ? "Show" : "Hide");
	}

	/// <summary>Hides the element and plays its hide range.</summary>
	public void StopHUD()
	{
		Show(false);
	}

	protected void PlayRange(string rangeName)
	{
		ZALVATIA.TimelineController timeline = GetComponent<ZALVATIA.TimelineController>();
		if (timeline != null)
		{
			timeline.PlayRange(rangeName);
		}
	}
}
