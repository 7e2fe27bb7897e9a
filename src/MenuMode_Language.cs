/*
 * Runs the language selection menu: it builds one button per supported language, wires the buttons
 * while the mode is shown, and asks for confirmation before switching. Awake and Shutdown create
 * and destroy the buttons. Begin and End install and remove their click handlers and set the
 * cameras and the top and bottom strips. Choosing the current language just returns to the
 * previous mode. Choosing another one stores it and restarts once the player confirms.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_Language : MenuMode
{
	public static readonly string modeScene = "MenuScene_Language";
	
	private UIWrapPanel uiWrapPanelLanguages;

	private List<UILanguageButton> buttonList = new List<UILanguageButton>();
	private Dictionary<string, string> buttonNameToLanguageMap = new Dictionary<string, string>();

	public override void Awake(MenuController menuController)
	{
		base.Awake (menuController);
		
		GameObject root = MenuController.GetSceneRootNode(modeScene);
		
		this.uiWrapPanelLanguages = Helper.FindInChildren<UIWrapPanel>(root, "WrapPanel: Languages");

		// Buttons follow the order of languageSortedAvailableList. Keys missing from LanguageDic
		// or marked unsupported get no button.
		foreach (string languageKey in MetaConstsManager.metaConsts.languageSortedAvailableList)
		{
			LanguageManager.LanguageInfo li;
			if (MonoSingletonAuto<LanguageManager>.Instance.LanguageDic.TryGetValue(languageKey, out li))
			{
				if (li.isSupported)
				{
					this.buttonList.Add(UILanguageButton.CreateAndBind(this.uiWrapPanelLanguages, li.languageType));
				}
			}
		}
	}

	public override void Shutdown(MenuController menuController)
	{
		// Empties both the button list and the panel's child elements, so the list and the panel
		// stay in step.
		if (this.buttonList != null)
			this.buttonList.Clear();

		if (this.uiWrapPanelLanguages != null)
			this.uiWrapPanelLanguages.DestroyChildElements();

		base.Shutdown (menuController);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin (menuController, prevMode);

		RegisterEventListeners();
		InitMenuScene(menuController);
		AddButtonHandlers();

		ModalTopStripDialog.ShowBackButton(null, true);
		ModalBottomStripDialog.Disable();

		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void Update(MenuController menuController)
	{
		base.Update (menuController);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		// Undoes the strip changes made in Begin and removes the click handlers, so the buttons
		// stop reacting once the mode is left.
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();

		RemoveButtonHandlers();
		RemoveEventListeners();
	}

	private void AddButtonHandlers()
	{
		foreach (UILanguageButton buttonControl in this.buttonList)
		{
			buttonControl.InstallEventHandlers();
		}
	}

	private void RemoveButtonHandlers()
	{
		foreach (UILanguageButton buttonControl in this.buttonList)
		{
			buttonControl.RemoveEventHandlers();
		}
	}

	public void PerformOnGUI()
	{
		MenuController.OnGUI_TestDebugMenu(MenuController.MenuModes.mainMenu);
	}

	private void InitMenuScene(MenuController menuController)
	{
		// All cameras are turned off first so only this scene's camera is enabled, and the UI root
		// is then tied to that camera.
		MenuController.DisableAllCameras();

		Camera sceneCamera = MenuController.GetSceneCamera(modeScene);
		sceneCamera.GetComponent<Camera>().enabled = true;
		
		MenuController.SetUIRootCamera(modeScene);
	}

	private void RegisterEventListeners()
	{
	}

	private void RemoveEventListeners()
	{
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}

	private sealed class UILanguageButton
	{
		private string language = string.Empty;
		private XUIButton button = new XUIButton();

		public static UILanguageButton CreateAndBind(UIElement uiParent, string language)
		{
			UILanguageButton newControl = new UILanguageButton();
			if (newControl != null && newControl.CreateAndBindI(uiParent, language))
				return newControl;
			
			return null;
		}

		private bool CreateAndBindI(UIElement uiParent, string language)
		{
			// Each button gets its own prefab instance. If instantiation yields null,
			// CreateAndBind returns null instead of a half-built control.
			GameObject buttonPrefab = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabLanguageButton);
			if (buttonPrefab == null)
				return false;

			this.language = language;

			UIButton uiButton = buttonPrefab.GetComponent<UIButton>();
			uiParent.AddChild(uiButton);
			
			this.button.Bind(uiButton, OnClick, XUIButton.StateType.AnimateBorderColours);
			// The label is a text key built from the language, so a language "fr" shows the text
			// stored under "LANGUAGE_fr".
			this.button.SetManagedText(string.Format("LANGUAGE_{0}", this.language));

			return true;
		}

		public void InstallEventHandlers()
		{
			this.button.InstallEventHandlers();
		}

		public void RemoveEventHandlers()
		{
			this.button.RemoveEventHandlers();
		}

		private void OnClick(UIControl uiControl)
		{
			// Picking the language already in use needs no restart, so the click only leaves the
			// menu.
			if (this.language == MonoSingletonAuto<LanguageManager>.Instance.GameLanguage)
			{
				MenuController.TransitionToPreviousMode();

			}
			// pop up confirm dialog
			else
			{
				ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
				// If the dialog is missing or its camera cannot be set, the click does nothing.
				if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
				{
					// Confirming stores the choice and then restarts. The close handler is
					// cleared, so dismissing the dialog leaves the language as it was.
					modalDialog.SetActionHandler(delegate(UIControl x){
						MonoSingletonAuto<LanguageManager>.Instance.SetLanguageAndStore(this.language, true);
						MenuController.ForceRestart();
					}, true);
					modalDialog.SetCloseHandler(null, true);
					modalDialog.InvokeDialogForText(
						TextManager.Msg("LANGUAGE_Change_Prompt"),
						TextManager.Msg("LANGUAGE_Change_Desc"),
						TextManager.Msg("LANGUAGE_Change_ButtonText"));
				}
			}
		}
	}
}
