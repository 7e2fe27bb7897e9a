/*
 * Shows the mission countdown as a text element: while active and showing, each frame reads the
 * remaining time from MissionManager, formats it as minutes and seconds, and pushes it to the
 * text. StringChanged plays a tick at or below ten seconds and a voice prompt at listed whole
 * seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class HUD_LevelTimer : HUD_3DTextBase
{
	public bool countdownActive;
	float lastLevelTime;

	private Dictionary<int, string> timerAudioPrompts = new Dictionary<int, string>();

	protected override void Start ()
	{
		base.Start ();

		timerAudioPrompts.Add(119, "VO/2minutes ");
		timerAudioPrompts.Add(90, "VO/90seconds");
		timerAudioPrompts.Add(60, "VO/1minute");
		timerAudioPrompts.Add(30, "VO/30seconds");
		timerAudioPrompts.Add(20, "VO/20seconds");
		timerAudioPrompts.Add(10, "VO/10seconds");
		timerAudioPrompts.Add(5, "VO/5seconds");
		timerAudioPrompts.Add(4, "VO/4seconds");
		timerAudioPrompts.Add(3, "VO/3seconds");
		timerAudioPrompts.Add(2, "VO/2seconds");
		timerAudioPrompts.Add(1, "VO/1second");
	}


	public override void Update ()
	{
		if (countdownActive && IsShowing)
		{
			lastLevelTime = MissionManager.UpdateLevelTimer ();
			// Reaching exactly 0 stops showing, which also stops further updates through the check
			// above.
			if (lastLevelTime == 0)
			{
				IsShowing = false;
			}
			
			lowValue = (lastLevelTime <= 10);
			this.textString = TimeString();
			this.TextUpdate();
		}
    }
    
    public override void StringChanged()
    {
		//play the ticking sound
		if(lowValue)
		{
			Fabric.EventManager.Instance.PostEvent("Hud/PrintMoney_Timer");
		}


		// Remaining time is truncated, so 30.9 seconds matches the 30-second prompt.
		int timeInt = (int)lastLevelTime;

		if (timerAudioPrompts.ContainsKey(timeInt))
		{
			string soundUsed  = timerAudioPrompts[timeInt];
			if (soundUsed != string.Empty)
			{
				Fabric.EventManager.Instance.PostEvent(soundUsed);
			}
		}
    }
    
    private string TimeString(float time)
    {
		// 125.7 seconds gives 2 minutes and 5 seconds, shown as 2:05 with the seconds zero-padded.
		int minutes = (int)(lastLevelTime / 60.0f);
		int seconds = (int)lastLevelTime - minutes * 60;

		string timeString = string.Format("{0}:{1:D2}", minutes, seconds);
		return timeString;
    }

    private string TimeString()
    {
        return TimeString(lastLevelTime);
    }

	public void SetCountdownActive(bool active = true)
	{
		countdownActive = active;
	}

}
