/*
 * Runs the pause menu and its settings page. It wires the continue, settings, done, quit, music
 * and SFX buttons, shows tick or cross sprites and on/off timelines for the audio flags held by
 * MissionManager, and moves between the HUD_Pause and HUD_Pause_Settings screens. InitButtons runs
 * at Start and again on every Show, so the displays reflect the current flags each time the menu
 * opens. Escape acts like Done on the settings page and like Continue on the pause page. Button
 * actions are ignored while PauseManager reports AppHasPaused, and most are also ignored while a
 * connectivity error is open.
 */
using UnityEngine;
using System;
using System.Collections;

public sealed class HUD_3DPause : HUD_ElementBase
{
    public bool pauseOnTransition;
    
    private int d1;
    private int d2;  

    private ZALVATIA.TimelineController pauseTimeline;
    private ZALVATIA.TimelineController musicTimeline;
    private ZALVATIA.TimelineController sfxTimeline;

    private UIImage musicValueImage;
    private UIImage sfxValueImage;

    // used to create a delay between hiding and showing different HUD menus
    public IEnumerator HideDelayed(string HUDName, int frameDelay)
    {
        // wait for few frame
        int i=0;
        while (i < frameDelay){
            yield return 0;
            ++i;
        }
        HUDManager.Hide(HUDName);
    }

    void Awake()
    {
        InitTimelines();
    }
    
    protected override void Start()
    {
        InitButtons();
    }

    private void Update() 
    {
        // Settings is tested first because both screens can be showing during the delayed hide, so
        // Escape on the settings page returns to pause rather than resuming.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (HUDManager.isShowing("HUD_Pause_Settings"))
            {
                ReleaseDone();
            }
            else if (HUDManager.isShowing("HUD_Pause"))
            {
                ContinueFromPause();
            }
        }
    }
    
    // used to show or hide the displayed HUD
    public override void Show(bool show)
    {
        base.Show(show);

        // Buttons and audio displays are rebuilt on every show before the Show range of the pause
        // timeline is played.
        if (show)
        {
            InitButtons();
            pauseTimeline.PlayRange("Show", false);
        }
    }

    private void InitTimelines()
    {
        pauseTimeline = gameObject.GetComponent<ZALVATIA.TimelineController>();
    }

    private void InitButtons()
    {
        // Buttons and timelines are looked up under Root, text blocks and audio images under
        // Root2, and the quit grid anywhere under this object.
        GameObject mainContainer = Helper.FindInChildren(gameObject, "Root");
        GameObject uiContainer = Helper.FindInChildren(gameObject, "Root2");

        // Timelines
        musicTimeline   = Helper.FindInChildren<ZALVATIA.TimelineController>(mainContainer, "HUD_ButtonOnOff_Music");
        sfxTimeline     = Helper.FindInChildren<ZALVATIA.TimelineController>(mainContainer, "HUD_ButtonOnOff_SFX");       

        // Buttons
        UIGrid quitButtonContainer = Helper.FindInChildren<UIGrid>(gameObject, "Grid:ButtonQuit");
        HUD_3DPressHandling continueButton  = Helper.FindInChildren<HUD_3DPressHandling>(mainContainer, "ButtonContinue"); 
        HUD_3DPressHandling quitButton      = Helper.FindInChildren<HUD_3DPressHandling>(mainContainer, "ButtonQuit");
        HUD_3DPressHandling settingsButton  = Helper.FindInChildren<HUD_3DPressHandling>(mainContainer, "ButtonSettings");
        HUD_3DPressHandling doneButton      = Helper.FindInChildren<HUD_3DPressHandling>(mainContainer, "ButtonDone");
           
        // Force the translation on the 3D paused strings  
        UITextBlock[] uiStrings = uiContainer.GetComponentsInChildren<UITextBlock>();
        if (uiStrings != null)
        {                      
            // Each non-empty message is cleared and then written back, so the block receives it as
            // a new value; null or empty messages are left alone.
            foreach (UITextBlock textPiece in uiStrings)
            {
                string str = textPiece.TextManagerMessage;
                if (str != null && str.Length > 0)
                {
                    textPiece.TextManagerMessage = string.Empty;
                    textPiece.TextManagerMessage = str;
                }
            }           
        }

        musicValueImage = Helper.FindInChildren<UIImage>(uiContainer, "Image:MusicOnOff");
        sfxValueImage   = Helper.FindInChildren<UIImage>(uiContainer, "Image:SoundFXOnOff");

        // Tick stands for on and Cross for off, matching each flag as it is when the menu opens.
        if (musicValueImage)
        {
            musicValueImage.AtlasSprite = MonoSingletonAuto<MissionManager>.Instance.GameMusicOn ? "Tick" : "Cross";
            musicValueImage.ForceUpdate();
        }

        if (sfxValueImage)
        {
            sfxValueImage.AtlasSprite = MonoSingletonAuto<MissionManager>.Instance.GameSfxOn ? "Tick" : "Cross";
            sfxValueImage.ForceUpdate();
        }

        if (musicTimeline)
        {
            musicTimeline.PlayRange(MonoSingletonAuto<MissionManager>.Instance.GameMusicOn ? "ButtonOn" : "ButtonOff", false);
        }

        if (sfxTimeline)
        {
            sfxTimeline.PlayRange(MonoSingletonAuto<MissionManager>.Instance.GameSfxOn ? "ButtonOn" : "ButtonOff", false);
        }

        if (doneButton)
        {
            // Events are reset before each handler is added because InitButtons runs on Start and
            // again on every Show.
            doneButton.ResetAllEvents();
            doneButton.onReleaseEvent += OnReleaseDone;
        }
        
        if (continueButton)
        {
            continueButton.ResetAllEvents();
            continueButton.onReleaseEvent += OnReleaseContinue;
        }

        if (settingsButton)
        {
            settingsButton.ResetAllEvents();
            settingsButton.onReleaseEvent += OnReleaseSettings;
        }

        if (quitButton)
        {
            quitButton.ResetAllEvents();
            quitButton.onReleaseEvent += OnReleaseQuit;
        }
          
        GameObject musicOnOff   = Helper.FindInChildren(mainContainer, "HUD_ButtonOnOff_Music");
        GameObject sfxOnOff     = Helper.FindInChildren(mainContainer, "HUD_ButtonOnOff_SFX");
        
        // The music and SFX toggles are wired only when both button groups exist, each through its
        // ButtonOn child.
        if (musicOnOff && sfxOnOff)
        {
            HUD_3DPressHandling musicOnButton   = Helper.FindInChildren<HUD_3DPressHandling>(musicOnOff, "ButtonOn");
            HUD_3DPressHandling sfxOnButton     = Helper.FindInChildren<HUD_3DPressHandling>(sfxOnOff, "ButtonOn");

            if (musicOnButton)
            {
                musicOnButton.ResetAllEvents();
                musicOnButton.onReleaseEvent += OnReleaseMusic;
            }

            if (sfxOnButton)
            {
                sfxOnButton.ResetAllEvents();
                sfxOnButton.onReleaseEvent += OnReleaseSFX;
            }
        }

        GameObject pauseCrest = Helper.FindInChildren(mainContainer, "Line_VersionNumber");
        if (pauseCrest)
        {
            UITextBlockCustom[] uiText = pauseCrest.GetComponentsInChildren<UITextBlockCustom>(true);
            foreach( UITextBlockCustom tb in uiText )
            {
                tb.Text = "Ver. " + GlobalVersion.Version.ToString();
            }
        }

        // The quit button and its grid follow ShowQuitButton each time the menu is initialised,
        // and the grid is collapsed along with the button.
        if(quitButtonContainer != null)
        {       
            if(!ShowQuitButton())
            {
                quitButton.gameObject.SetActive(false);
                quitButtonContainer.Visibility = UIElement.VisibilityType.Collapsed;
            }
            else
            {
                quitButton.gameObject.SetActive(true);
                quitButtonContainer.Visibility = UIElement.VisibilityType.Visible;
            }
        }        
  
    }

    /// <summary>
    /// Quit is offered only during an active mission, and not in a tutorial mission whose
    /// missionPlays is zero or while MenuController is in dailyLogin mode.
    /// </summary>
    private bool ShowQuitButton()
    {
		if (MissionManager.ActiveMissionInstance != null)
    	{
    		if (MissionManager.ActiveMissionInstance.IsTutorialMission() && MissionManager.ActiveMissionInstance.missionPlays == 0)  // query if tutorial mission
    		{
    			return false;
    		}

			if (MonoSingleton<MenuController>.Instance != null && MenuController.GetMode() == MenuController.MenuModes.dailyLogin)
			{
				return false;
			}
 
			return true;
 		}
 
 		return false;
    }

    private void OnReleaseSettings(HUD_3DPressHandling hudPress)
    {
        if (MonoSingletonAuto<PauseManager>.Instance.AppHasPaused)
            return;

        if (ServerErrorHandler.ConnectivityErrorOpen())
        {
            return;
        }

        Fabric.EventManager.Instance.PostEvent("Hud/Select");

        // Settings is shown before pause is hidden, so the pause screen stays up while settings
        // appears.
        HUDManager.Show("HUD_Pause_Settings", true, false);

        StartCoroutine(HideDelayed("HUD_Pause", d1) );
        
    }
    
    private void OnReleaseDone(HUD_3DPressHandling hudPress)
    {        
        ReleaseDone();
    }

    private void ReleaseDone()
    {
        if (MonoSingletonAuto<PauseManager>.Instance.AppHasPaused)
            return;

        if (ServerErrorHandler.ConnectivityErrorOpen())
        {
            return;
        }

        Fabric.EventManager.Instance.PostEvent("Hud/Select");

        // Mirrors the settings step: pause is shown before settings is hidden.
        HUDManager.Show("HUD_Pause", true, false);

        StartCoroutine(HideDelayed("HUD_Pause_Settings", d2));

    }

    private void OnReleaseContinue(HUD_3DPressHandling hudPress)
    {       
        ContinueFromPause();        
    }

    private void ContinueFromPause()
    {
        if (MonoSingletonAuto<PauseManager>.Instance.AppHasPaused)
            return;

        if (ServerErrorHandler.ConnectivityErrorOpen())
        {
            return;
        }

        Fabric.EventManager.Instance.PostEvent("Hud/Select");

        // With a LevelController present, unpausing goes through it; otherwise the pause HUD is
        // hidden and the game is unpaused here.
        if (MonoSingleton<LevelController>.Instance != null)
        {
            LevelController.UnpauseGame();
        }
        else
        {           
            HUDManager.Show("HUD_Pause", false, false);
            PauseManager.PauseGame(false);
        }        
    }

    private void OnReleaseQuit(HUD_3DPressHandling hudPress)
    {
        // ShowQuitButton is checked again so a quit press is ignored when quitting is not allowed,
        // even if the button is still active.
        if(!ShowQuitButton())
        {
            return;
        }

        if (MonoSingletonAuto<PauseManager>.Instance.AppHasPaused)
            return;

        if (ServerErrorHandler.ConnectivityErrorOpen())
        {
            return;
        }

        Fabric.EventManager.Instance.PostEvent("Hud/Select");

        // The game is unpaused before the quit is requested.
        LevelController.UnpauseGame();
        
        LevelController.QuitGame();
        
    }
    
    private void OnReleaseMusic(HUD_3DPressHandling hudPress)
    {
        if (MonoSingletonAuto<PauseManager>.Instance.AppHasPaused)
            return;

        Fabric.EventManager.Instance.PostEvent("Hud/Select");

        // The flag is flipped first so that the sprite and UpdateAudioState read the new value;
        // UpdateAudioState always receives both flags.
        MonoSingletonAuto<MissionManager>.Instance.GameMusicOn = !MonoSingletonAuto<MissionManager>.Instance.GameMusicOn;

        if (musicValueImage)
        {
            musicValueImage.AtlasSprite = MonoSingletonAuto<MissionManager>.Instance.GameMusicOn ? "Tick" : "Cross";
            MonoSingletonAuto<MissionManager>.Instance.UpdateAudioState(MonoSingletonAuto<MissionManager>.Instance.GameMusicOn, MonoSingletonAuto<MissionManager>.Instance.GameSfxOn);
        }
    }

    private void OnReleaseSFX(HUD_3DPressHandling hudPress)
    {
        if (MonoSingletonAuto<PauseManager>.Instance.AppHasPaused)
            return;

        Fabric.EventManager.Instance.PostEvent("Hud/Select");

        // Same as the music toggle, but for the SFX flag; neither toggle checks for a connectivity
        // error.
        MonoSingletonAuto<MissionManager>.Instance.GameSfxOn = !MonoSingletonAuto<MissionManager>.Instance.GameSfxOn;

        if (sfxValueImage)
        {
            sfxValueImage.AtlasSprite = MonoSingletonAuto<MissionManager>.Instance.GameSfxOn ? "Tick" : "Cross";
            MonoSingletonAuto<MissionManager>.Instance.UpdateAudioState(MonoSingletonAuto<MissionManager>.Instance.GameMusicOn, MonoSingletonAuto<MissionManager>.Instance.GameSfxOn);
        }
    }
}
