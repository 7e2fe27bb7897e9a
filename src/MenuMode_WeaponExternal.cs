/*
 * View of another player's weapon (mode weaponExternal), read-only: the weapon's name and rarity
 * as the weapon screen shows them. The opener sets weaponType and weaponRarity (a CraftWeaponTypes
 * and a CardRarity name) before the transition, as the attributes view of another player is given
 * its values.
 */
using System;
using UnityEngine;

public sealed class MenuMode_WeaponExternal : MenuMode
{
	public static readonly string modeScene = "MenuScene_WeaponExternal";

	public static string weaponType = string.Empty;
	public static string weaponRarity = string.Empty;

	private UITextBlock uiTextBlockTitle;
	private UITextBlock uiTextBlockRarity;
	private UIImage uiImageRarity;

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiTextBlockTitle = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Title");
		uiTextBlockRarity = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Description");
		uiImageRarity = Helper.FindInChildren<UIImage>(goRoot, "Image: Rarity");
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		uiTextBlockTitle.Text = TextManager.Msg("WEAP_Name_" + weaponType);
		uiTextBlockRarity.Text = MonoSingletonAuto<LanguageManager>.Instance.ToUpperForGameCulture(TextManager.Msg("RARITY_" + weaponRarity));
		uiImageRarity.AtlasSprite = "Rarity_" + weaponRarity;

		ModalTopStripDialog.ShowBackButton(null);
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();
		base.End(menuController, nextMode);
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
