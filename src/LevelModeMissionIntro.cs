using UnityEngine;

/// <summary>
/// Mission Intro is the mode where we bring up the mission intro window and music
/// Also we play the location specific ambient audio for this location
/// </summary>
public sealed class LevelModeMissionIntro : LevelMode
{
	public override void Begin(int prevMode)
	{
		// need to look up which music and ambience to play for this location (defaults are set here first)
		string musicAudio = "Music/Mission";
		
		ActionStageLocationInfo currentStageLocation = MonoSingletonAuto<ActionStageManager>.Instance.LocationInfo(MissionManager.ActiveMissionInstance.missionLocation);
		if(currentStageLocation != null)
		{
			//----------------
			// Ambience
			
			
			// Has a location specified ambience track?
			if(currentStageLocation.locationAmbience.Length > 0)
			{
				// Play it
				Fabric.EventManager.Instance.PostEvent(currentStageLocation.locationAmbience);
			}
			
			
			//----------------
			// Music

			
			// Is there any music for this mission?		
			if(string.IsNullOrEmpty(currentStageLocation.locationMusic) == false)
			{
				// Just use this one instead of default...
				musicAudio = currentStageLocation.locationMusic;
			}
		}
		
		
		// Boss missions override the mission music
		if(MissionManager.ActiveMissionInstance.IsBossMission())
		{
			musicAudio = "Music/Mission_Boss";
		}
		
		//---------------------------------------------------------------------------------
		Fabric.EventManager.Instance.PostEvent("Group_Sfx", Fabric.EventAction.SetDSPParameter);

		Fabric.EventManager.Instance.PostEvent("Group_NSV", Fabric.EventAction.SetVolume, 1.0f);
		//--------------------------------------------------------------------------------
		// double play trick to make sure track plays cleanly from a new position always
		Fabric.EventManager.Instance.PostEvent(musicAudio, Fabric.EventAction.StopSoundAtEndOfCurrentCycle);
		Fabric.EventManager.Instance.PostEvent(musicAudio); 
		
		
		string missionDesc = TextManager.TokenisedMsg(MissionManager.ActiveMissionInstance.missionDescription);
		
		if(missionDesc.Trim() != string.Empty)
		{
			HUDManager.Show("HUD_TextPrompt_MissionReminder", true);
			GameObject missionReminder = HUDManager.GetHUDElementObject("HUD_TextPrompt_MissionReminder");
			if(missionReminder)
			{
				HUD_3DTextBase missionPrompt = missionReminder.GetComponent<HUD_3DTextBase>();
				if(missionPrompt)
				{
					missionPrompt.SetText(missionDesc, true);
				}
			}
		}
	}

	public override void Update()
	{
		if (HUDManager.isShowing("HUD_TextPrompt_MissionReminder")) {
			/// Handle the input from the player!
			if (Input.GetMouseButtonDown(0)) {
				HUDManager.Hide("HUD_TextPrompt_MissionReminder");
			}
		}
		else
		{
			//=================================================
			// First time awake
			LevelController.AwakeLevel();
			
			LevelController.SetMode(LevelController.Mode.playing);
		}
	}

	public override void End( int nextMode )
	{
	}
}
