using UnityEngine;
using System.Collections.Generic;


using ZALVATIA; // Need this for the timeline
public class TimelineForcePauseUpdate : MonoBehaviour {
	
	public List<TimelineController> timelineList = new List<TimelineController>();
	
	// Use this for initialization
	void Start ()
	{
		foreach(TimelineController currentTimeline in timelineList)
		{
			currentTimeline.GetTimeModifierComponent().EnableRealtimeUpdate = true;
		}
	}

}
