/*
 * Runs the game settings menu mode, where four buttons toggle music, sound effects, left-handed
 * and aim-above settings on MissionManager. Awake binds the buttons once, Begin installs their
 * handlers and End removes them. Every toggle flips its flag and then calls PopulateDynamic, which
 * redraws all four tick or cross icons from the current flags.
 */
using UnityEngine;

public sealed class MenuMode_Options_GameSettings : MenuMode
{
	public static readonly string modeScene = "MenuScene_Options_GameSettings";

	public override void Awake(MenuController menuController)
	{
		base.Awake (menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		// Controls are found by child name under the scene root; clicks stay inactive until
		// AddButtonHandlers runs in Begin.
		buttonLeftHanded.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: LeftHanded") , OnClickLeftHanded , XUIButton.StateType.AnimateBorderColours);
		buttonMusic.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Music") , OnClickMusic , XUIButton.StateType.AnimateBorderColours);
		buttonSFX.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: SFX") , OnClickSFX , XUIButton.StateType.AnimateBorderColours);
		buttonAimAbove.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: AimAbove") , OnClickAimAbove , XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		RegisterEventListeners();
		InitMenuScene(menuController);
		AddButtonHandlers();

		ModalTopStripDialog.ShowBackButton(null, true);
		// The bottom strip is disabled only while this mode is active; End enables it again.
		ModalBottomStripDialog.Disable();

		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}
	
	public override void Update(MenuController menuController)
	{
		base.Update(menuController);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();

		RemoveButtonHandlers();
		RemoveEventListeners();
	}
	
	private void AddButtonHandlers()
	{
		buttonLeftHanded.InstallEventHandlers();
		buttonMusic.InstallEventHandlers();
		buttonSFX.InstallEventHandlers();
		buttonAimAbove.InstallEventHandlers();
	}
	
	private void RemoveButtonHandlers()
	{
		buttonLeftHanded.RemoveEventHandlers();
		buttonMusic.RemoveEventHandlers();
		buttonSFX.RemoveEventHandlers();
		buttonAimAbove.RemoveEventHandlers();
	}

	private void OnClickMusic(UIControl uiControl)
	{
		// After the flag flips, both audio flags go to UpdateAudioState so the change takes effect
		// at once, and then the icons are redrawn.
		MissionManager.Instance.GameMusicOn = !MissionManager.Instance.GameMusicOn;
		MissionManager.Instance.UpdateAudioState(MissionManager.Instance.GameMusicOn, MissionManager.Instance.GameSfxOn);
		PopulateDynamic();
	}

	private void OnClickSFX(UIControl uiControl)
	{
		MissionManager.Instance.GameSfxOn = !MissionManager.Instance.GameSfxOn;
		MissionManager.Instance.UpdateAudioState(MissionManager.Instance.GameMusicOn, MissionManager.Instance.GameSfxOn);
		PopulateDynamic();
	}

	private void OnClickLeftHanded(UIControl uiControl)
	{
		// Only the flag is flipped; unlike the audio toggles, nothing else is notified.
		MissionManager.Instance.LeftHandOn = !MissionManager.Instance.LeftHandOn;
		PopulateDynamic();
	}

	private void OnClickAimAbove(UIControl uiControl)
	{
		MissionManager.Instance.AimAboveOn = !MissionManager.Instance.AimAboveOn;
		PopulateDynamic();
	}

	public void PerformOnGUI()
	{
		MenuController.OnGUI_TestDebugMenu(MenuController.MenuModes.mainMenu);
	}

	private void InitMenuScene(MenuController menuController)
	{
		MenuController.DisableAllCameras();
		
		Camera camera = MenuController.GetSceneCamera(modeScene);
		camera.GetComponent<Camera>().enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		PopulateDynamic ();
	}

	/// <summary>
	/// Each flag maps to "Tick" when on and "Cross" when off. It is called from Begin and after
	/// every toggle, so the icons track the flags.
	/// </summary>
	private void PopulateDynamic()
	{
		buttonMusic.SetImageAtlasSprite(MissionManager.Instance.GameMusicOn ? "Tick" : "Cross");
		buttonSFX.SetImageAtlasSprite(MissionManager.Instance.GameSfxOn ? "Tick" : "Cross");
		buttonLeftHanded.SetImageAtlasSprite(MissionManager.Instance.LeftHandOn ? "Tick" : "Cross");
		buttonAimAbove.SetImageAtlasSprite(MissionManager.Instance.AimAboveOn ? "Tick" : "Cross");
	}

	private void RegisterEventListeners()
	{	
	}

	private void RemoveEventListeners()
	{
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] {
			modeScene
		};
	}

	/// <summary>
	/// Created with the mode so that Bind in Awake has instances to fill.
	/// </summary>
	private XUIButton buttonLeftHanded = new XUIButton();
	private XUIButton buttonMusic = new XUIButton();
	private XUIButton buttonSFX = new XUIButton();
	private XUIButton buttonAimAbove = new XUIButton();
}
