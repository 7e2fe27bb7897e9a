using System;
using UnityEngine;

/// <summary>
/// The base of the HUD elements that a timeline animates: showing and hiding play its ranges.
/// </summary>
public class HUD_TimelineController : HUD_ElementBase
{
	public virtual void Update()
	{
		throw new NotImplementedException();
	}

	public override void Show(bool bShow = true)
	{
		throw new NotImplementedException();
	}

	public void StopHUD()
	{
		throw new NotImplementedException();
	}

	protected void PlayRange(string rangeName)
	{
		throw new NotImplementedException();
	}
}
