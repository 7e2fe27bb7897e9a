/*
 * Plays a weapon completion animation picked by the static weaponType and weaponRarity, which
 * callers set before the mode begins. Awake caches one timeline per CraftWeaponTypes name and
 * hides them all. Begin unlocks achievements and calls InitMenuScene, which shows and plays only
 * the selected timeline and its rarity label. DoExit runs on the timeline's end event, on the back
 * button, or when the type has no timeline; it clears both statics and moves to the main menu or
 * to rewards, depending on the mode that led here. End undoes Begin's back-button push and strip
 * disabling.
 */
using System.Collections.Generic;
using ZALVATIA;
using UnityEngine;

public sealed class MenuMode_WeaponUpAnimation : MenuMode
{
	public static readonly string modeScene = "MenuScene_WeaponUpAnimation";

	/// <summary>
	/// Must match a CraftWeaponTypes name, because InitMenuScene indexes timelineControllers with
	/// it; DoExit clears it.
	/// </summary>
	public static string weaponType = string.Empty;

	public static string weaponRarity = string.Empty;

	/// <summary>
	/// Has a key for every CraftWeaponTypes name; the value is null where the scene has no timeline
	/// for that name.
	/// </summary>
	private Dictionary<string, TimelineController> timelineControllers = new Dictionary<string, TimelineController>();

	/// <summary>
	/// Mode number passed to Begin; DoExit uses it to choose the next mode.
	/// </summary>
	private int previousMode = -1;

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);
		GameObject sceneRootNode = MenuController.GetSceneRootNode(MenuMode_WeaponUpAnimation.modeScene);
		// Controllers that are not found are stored as null, so a later lookup by name still finds
		// a key.
		foreach (string value in EnumHelper.EnumNames(typeof(CraftWeaponTypes)))
		{
			timelineControllers[value] = Helper.FindInChildren<TimelineController>(sceneRootNode, "Timeline Controller " + value + " weapon_complete");
			if (timelineControllers[value] != null)
			{
				timelineControllers[value].gameObject.SetActive(value: false);
			}
		}
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		previousMode = prevMode;
		base.Begin(menuController, prevMode);
		RegisterEventListeners();
		InitMenuScene(menuController);
		AddButtonHandlers();
		ModalTopStripDialog.Disable();
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(state: true);
		MenuController.ForceUIRootUpdate(MenuMode_WeaponUpAnimation.modeScene);
		MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
		// A rifle unlocks its achievement at any rarity, and Legendary adds a second one; an
		// automatic counts only at Legendary.
		if (weaponType == "Rifle")
		{
			MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.UnlockAchievement("achievementUnlockTheRifle");
			if (weaponRarity == "Legendary")
			{
				MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.UnlockAchievement("achievementLevelUpTheRifleToLegendary");
			}
		}
		else if (weaponType == "Automatic" && weaponRarity == "Legendary")
		{
			MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.UnlockAchievement("achievementLevelUpTheAutomaticToLegendary");
		}
	}

	public override void End(MenuController menuController, int nextMode)
	{
		MonoSingleton<MenuController>.Instance.PopBackButtonDelegate(OnAndroidBackButton);
		ModalTopStripDialog.Enable();
		ModalBottomStripDialog.Enable();
		RemoveButtonHandlers();
		RemoveEventListeners();
	}

	private void OnAndroidBackButton()
	{
		DoExit();
	}

	private void AddButtonHandlers()
	{
	}

	private void RemoveButtonHandlers()
	{
	}

	private void InitMenuScene(MenuController menuController)
	{
		MenuController.DisableAllCameras();
		Camera sceneCamera = MenuController.GetSceneCamera(MenuMode_WeaponUpAnimation.modeScene);
		sceneCamera.GetComponent<Camera>().enabled = true;
		MenuController.SetUIRootCamera(MenuMode_WeaponUpAnimation.modeScene);
		foreach (TimelineController value in timelineControllers.Values)
		{
			if (value != null)
			{
				value.gameObject.SetActive(value: false);
			}
		}
		// With no timeline for this type there is nothing to show, so the mode leaves at once.
		if (timelineControllers[MenuMode_WeaponUpAnimation.weaponType] != null)
		{
			timelineControllers[MenuMode_WeaponUpAnimation.weaponType].gameObject.SetActive(value: true);
			timelineControllers[MenuMode_WeaponUpAnimation.weaponType].PlayRange("In", flushQueue: false);
			timelineControllers[MenuMode_WeaponUpAnimation.weaponType].EventCallback = TimelineEventCallback;
			// Example: with weaponRarity Legendary, only the Legendary_Text child stays active,
			// and every other rarity label found is hidden.
			foreach (string value2 in EnumHelper.EnumNames(typeof(CardRarity)))
			{
				GameObject gameObject = Helper.FindInChildren(timelineControllers[MenuMode_WeaponUpAnimation.weaponType].gameObject, value2 + "_Text");
				if (gameObject != null)
				{
					gameObject.SetActive(value2 == MenuMode_WeaponUpAnimation.weaponRarity);
				}
			}
		}
		else
		{
			DoExit();
		}
	}

	private TimelineEventCallbackData.ReturnType TimelineEventCallback(TimelineEventCallbackData cbData)
	{
		// Only the event named Event:End leaves the mode; every other event and event type lets
		// the timeline continue.
		if (cbData.EventType == TimelineEventCallbackData.Type.Event && cbData.TimelineEvent.name == "Event:End")
		{
			DoExit();
		}
		return TimelineEventCallbackData.ReturnType.Continue;
	}

	private void DoExit()
	{
		MenuMode_WeaponUpAnimation.weaponType = string.Empty;
		MenuMode_WeaponUpAnimation.weaponRarity = string.Empty;
		// If the previous mode was 16 or 28, the exit goes to the main menu; any other previous
		// mode goes to rewards.
		if (previousMode == 16 || previousMode == 28)
		{
			MenuController.TransitionToMode(MenuController.MenuModes.mainMenu);
		}
		else
		{
			MenuController.TransitionToMode(MenuController.MenuModes.rewards);
		}
	}

	private void RegisterEventListeners()
	{
	}

	private void RemoveEventListeners()
	{
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[1]
		{
			MenuMode_WeaponUpAnimation.modeScene
		};
	}
}
