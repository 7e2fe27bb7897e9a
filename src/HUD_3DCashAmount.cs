/*
 * Shows a cash amount that eases toward a target value one integer step per frame.
 */
using UnityEngine;

/// <summary>
/// Provides custom updating features for the cash amount widget.
/// </summary>
public sealed class HUD_3DCashAmount : HUD_3DTextBase
{
	private float targetCash;
	private float displayCash;
	
	public override void Update()
	{
		if (IsShowing)
		{
			float cashOld = displayCash;
			                                           
			// Each frame moves 5% of the remaining gap, truncated and at least 1 in the gap's
			// direction. A gap of 1000 moves 50; a gap of 10 gives 0, which is raised to 1.
			// Because the steps are whole numbers, the display lands exactly on an integer target.
			int deltaCash = (int)((targetCash - displayCash)*0.05f);
			if (targetCash - displayCash > 0) deltaCash = Mathf.Max(deltaCash, 1);
			else if (targetCash - displayCash < 0) deltaCash = Mathf.Min(deltaCash, -1);
			
			displayCash += deltaCash;
			
			if ((int)cashOld != (int)displayCash)
			{
				UpdateDisplay();
			}
		}
	}
	
	/// <summary>
	/// bForceCurrent skips the easing and shows the target at once.
	/// </summary>
	public void SetCash( int val, bool bForceCurrent=false )
	{
		targetCash = val;
		
		if (bForceCurrent)
		{
			displayCash = targetCash;
			UpdateDisplay();
		}
	}

	public override void Show(bool bShow = true)
	{
		base.Show(bShow);
		if (bShow)
		{
			UpdateDisplay();
		}
	}
	
	private void UpdateDisplay()
	{
		textString = "$" +  Mathf.CeilToInt(displayCash);
		TextUpdate();
	}
}
