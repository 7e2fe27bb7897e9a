/*
 * Animates an XP award for one crew slot as a small state machine that advances once per Update.
 * Each AwardProgression entry fills the bar, and a fade carries the bar over to the next entry
 * while the level goes up by one. After the last entry, the bar eases down to empty and the state
 * becomes Complete. Fabric events start, switch and stop the fill sounds as entries begin and end.
 * Callers poll NormalisedXP, DisplayLevel, DisplayXPAwarded and Complete each frame to draw the
 * bar.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class XPAwardStats
{
    private enum AwardState{None, UpdateXP, FadeBar, HideBar, Complete}

    private int nextLevelXP;
    private int displayXP;
    private int finalXP;
    private int maxXP;
    private int maxLevel;
    private int finalLevel;
    private int displayLevel;

    private float totalXPAwarded = 0;
    private float displayTotalXPAwarded = 0;
    private float displayNormalisedXP;
    private float baseGlobalXPAwarded = 0;


    private AwardState awardState = AwardState.None;
    private AwardState nextState = AwardState.None;

    private bool xpBarAudioLoopPlaying = false;
    private bool levelUp = false;

    private List<AwardProgression> awardProgressionData = new List<AwardProgression>();
    private int awardProgressionIndex = 0;

    public int CrewSlot { get; set; }

    public float NormalisedXP { get { return displayNormalisedXP; }}
    public int DisplayLevel { get { return displayLevel; }}
    public int MaxLevel { get { return maxLevel; }}

    /// <summary>
    /// Reading LevelUp clears the flag, so only the first read after it is set returns true.
    /// </summary>
    public bool LevelUp {get{if (levelUp) { levelUp = false; return true;} return false;}}
    public bool Complete { get { return awardState == AwardState.Complete; } }
    /// <summary>
    /// True only while the closing fade, the one that leads to Complete, is running.
    /// </summary>
    public bool FadingFinalBar { get { return awardState == AwardState.FadeBar && nextState == AwardState.Complete; } }
    public float DisplayXPAwarded { get { return displayTotalXPAwarded; } }
    public float TotalXPAwarded { get { return totalXPAwarded; } }
    public float BaseGlobalXPAwarded { get { return baseGlobalXPAwarded; } }

    /// <summary>
    /// Resets the displayed values and empties the progression list and index: displayXP starts at
    /// 50, displayLevel at 1 and maxLevel at 5, and baseGlobalXP is kept for BaseGlobalXPAwarded.
    /// </summary>
    public void Init(Profile.DEPRECATEDCrewSlots crewSlot, float baseGlobalXP, bool debugOverride=false)
    {
        CrewSlot = (int)crewSlot;

        CharacterCard crew = MonoSingletonAuto<ProfileManager>.Instance.DEPRECATEDCrewMemberCard((int)crewSlot);

        displayXP = Mathf.CeilToInt(50);
        displayLevel = 1;
        maxLevel = 5;
        displayTotalXPAwarded = 0f;
        baseGlobalXPAwarded = baseGlobalXP;

        awardProgressionData = new List<AwardProgression>();
        awardProgressionIndex = 0;

    }

    public void Update()
    {
        UpdateStats();
    }

    private void UpdateStats()
    {
        // On the first Update the machine leaves None by starting the fill sounds and entering
        // UpdateXP.
        if(awardState == AwardState.None)
            BeginUpdateXP();

        switch(awardState)
        {
            case AwardState.UpdateXP:
                UpdateXP();
                break;
            case AwardState.FadeBar:
                UpdateFadeBar();
                break;
            // Once complete, the stop event is posted on every Update, not only once.
            case AwardState.Complete:
                //Make sure that the audio sfxs are turned off when complete  
                Fabric.EventManager.Instance.PostEvent("Hud/Results_XP_BarFill_Slow_Loop", Fabric.EventAction.StopSound);
                break;
        }
    }

    /// <summary>
    /// The last entry switches from the quick loop to the slow loop and start cue; earlier entries
    /// start the quick loop once, tracked by xpBarAudioLoopPlaying, and post the quick cue each
    /// time.
    /// </summary>
    private void BeginUpdateXP()
    {
        //play the final fill loop
        if(awardProgressionIndex == awardProgressionData.Count - 1)
        {
            Fabric.EventManager.Instance.PostEvent("Hud/Results_XP_BarFill_Quick_Loop", Fabric.EventAction.StopSound);
            Fabric.EventManager.Instance.PostEvent("Hud/Results_XP_BarFill_Slow_Loop");
            Fabric.EventManager.Instance.PostEvent("Hud/Results_XP_BarFill_Slow_Start");
        }
        //start the quick loop
        else
        {
            if(!xpBarAudioLoopPlaying)
            {
                Fabric.EventManager.Instance.PostEvent("Hud/Results_XP_BarFill_Quick_Loop");
                xpBarAudioLoopPlaying = true;
            }
                
            Fabric.EventManager.Instance.PostEvent("Hud/Results_XP_BarFill_Quick");
        }
        awardState = AwardState.UpdateXP;
    }

    private void UpdateXP()
    {

        // NormalisedXP is read before Update adds this frame's increment, so the bar lags calcXP
        // by one frame. An entry other than the last fades over to the next when it reaches final
        // XP. The last entry stays in UpdateXP until CanUpdate turns false on the following frame,
        // which starts the closing fade.
        if(awardProgressionData[awardProgressionIndex].CanUpdate())
        {
            // The whole increment for the frame is added to the total, even on the frame that
            // overshoots and gets clamped.
            displayTotalXPAwarded += awardProgressionData[awardProgressionIndex].XPIncrement();

            displayNormalisedXP = awardProgressionData[awardProgressionIndex].NormalisedXP();

            if(awardProgressionData[awardProgressionIndex].Update())
            {
                if(awardProgressionIndex < awardProgressionData.Count - 1)
                {
                    awardState = AwardState.FadeBar;
                    nextState = AwardState.UpdateXP;
                    Fabric.EventManager.Instance.PostEvent("Hud/Results_XP_LevelUp");
                }
            }
        }
        else
        {
            awardState = AwardState.FadeBar;
            nextState = AwardState.Complete;

            if(xpBarAudioLoopPlaying)
            {
                xpBarAudioLoopPlaying = false;
            }
        }

        
    }

    private void UpdateFadeBar()
    {
        if(nextState == AwardState.UpdateXP)
        {
            // The bar rises by 10 per second, so from 1.0 it takes 0.1 s to reach 2.0; it then
            // resets to 0, the next entry begins and displayLevel goes up by one.
            displayNormalisedXP += Time.deltaTime * 10.0f;

            if(displayNormalisedXP >= 2.0f)
            {
                displayNormalisedXP = 0.0f;
                awardState = nextState;
                awardProgressionIndex++;
                displayLevel++;

                BeginUpdateXP();
            }
        }
        else
        {
            if(displayNormalisedXP >= 2.0f) 
            {
                displayNormalisedXP = 0.0f;

                awardState = nextState;
            }
            else
            {
                // Eases 10% of the remaining way to zero per 60 fps frame, scaled by deltaTime.
                // From 0.8 at 60 fps the bar goes 0.72, then 0.648, and so on, dropping below 0.01
                // after 42 frames, about 0.7 s.
                displayNormalisedXP += (0.0f - displayNormalisedXP) * 0.1f * (Time.deltaTime * 60f);

                if(displayNormalisedXP <= 0.01f) 
                {
                    displayNormalisedXP = 0.0f;
                    awardState = nextState;
                }
            }
        }
    }

    //used for the display and the tweening control
    private sealed class AwardProgression
    {
        /// <summary>
        /// calcXP keeps fractional progress while displayXP holds its truncated whole value; both
        /// start at the starting XP passed in.
        /// </summary>
        private int finalXP;
        private int maxXP;
        private int displayXP;
        private float calcXP;


        public AwardProgression(int _finalXP, int _maxXP, int _displayXP)
        {
            finalXP = _finalXP;
            maxXP = _maxXP;
            displayXP = _displayXP;
            calcXP = _displayXP;
        }

        public float NormalisedXP()
        {
            // calcXP is a float, so the division is a float division and a zero maxXP gives
            // infinity or NaN rather than throwing.
            return calcXP / maxXP;
        }

        public float InverseXP()
        {
            return finalXP - displayXP;
        }

        public string XPText()
        {
            return (maxXP - displayXP).ToString();
        }

        public bool CanUpdate()
        {
            return displayXP < finalXP;
        }

        public float XPIncrement()
        {
            // Adding finalXP per second means a fill from 0 takes one second whatever the amount:
            // finalXP 200 at deltaTime 0.02 adds 4 per frame over 50 frames, and starting from 100
            // of 200 takes half a second.
            return finalXP * Time.deltaTime;
        }

        public bool Update()
        {
            calcXP += XPIncrement();

            displayXP = (int)calcXP;

            // Reaching or passing finalXP clamps displayXP and returns true; calcXP is left at its
            // overshot value.
            if(displayXP >= finalXP)
            {
                displayXP = finalXP;
                return true;
            }
            return false;
        }
    }
}
