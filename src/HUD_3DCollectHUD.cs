/*
 * Shows a collected count, and optionally a target, by filling placeholders in textDisplayFormat.
 * Each increment also plays the "collected" range on a timeline found on a child object.
 */
using UnityEngine;
using System.Text;
using ZALVATIA;

/// <summary>
/// Provides custom updating features for the collection hud
/// </summary>
public class HUD_3DCollectHUD : HUD_3DTextBase 
{
	public float currentCollectedCount;
	public float targetCollectCount;
	public TimelineController collectHUDTimeline;
	/// <summary>
	/// The default format only contains the collected placeholder, so the target appears only if
	/// the format also includes "&lt;iTARGET&gt;".
	/// </summary>
	public string textDisplayFormat = "<iCOLLECTED> ";

	protected override void Start()
	{
		Reset();
	}
	
	public override void Show(bool bShow = true)
	{
		base.Show(bShow);
		if (bShow)
		{
			UpdateTextString(true);
		}
	}
	
	public void Reset()
	{
		currentCollectedCount = 0f;
		UpdateTextString(true);
	}
	
	private void GetCollectHUDController()
	{
		//if no direct ref to external timeline object, search!
		if(collectHUDTimeline == null)
		{
			collectHUDTimeline = transform.GetComponentInChildren<ZALVATIA.TimelineController>(); 
		}
	}
    
    public void SetTargetCollectAmount(float fTargetCollectAmount)
    {
    	targetCollectCount = fTargetCollectAmount;
		UpdateTextString(true);
    }
    
    /// <summary>
    /// The timeline is looked up lazily, the first time an increment happens with no timeline
    /// assigned.
    /// </summary>
    public void IncrementCollectCount(float incrementBy = 1f)
    {
    	GetCollectHUDController();
		currentCollectedCount += incrementBy;
		UpdateTextString(true);
	
		//increment timeline marker cards!
		collectHUDTimeline.PlayRange("collected", false);
    }
    
    public virtual void UpdateTextString(bool bForceUpdate = false)
   	{
		// Both counts are truncated to whole numbers before substitution, so 2.7 shows as 2.
		StringBuilder s = new StringBuilder(textDisplayFormat);
		s.Replace("<iCOLLECTED>", string.Format("{0}",(int)currentCollectedCount));
		s.Replace("<iTARGET>", string.Format("{0}",(int)targetCollectCount));
		SetText(s.ToString(), bForceUpdate);
	}

}
