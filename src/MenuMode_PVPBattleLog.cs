/*
 * PVP battle log screen (mode pvpBattleLog), reached from the PVP safehouse: viewFrom is the time
 * from which attacks are shown, one row each with how long ago it was, whether the base was
 * destroyed or defended, and what it gained or lost.
 */
using System;
using UnityEngine;

public sealed class MenuMode_PVPBattleLog : MenuMode
{
	public static ServerTime viewFrom;

	public static readonly string modeScene = "MenuScene_PVPBattleLog";

	private UIStackPanel uiStackPanelLog;

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiStackPanelLog = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Log");
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		uiStackPanelLog.DestroyChildElements();
		foreach (MetaPvPBattleLog attack in MonoSingletonAuto<ProfileManager>.Instance.PvpBattleLog)
		{
			if (!attack.TimeStamp.IsInTheFuture(viewFrom))
			{
				continue;
			}
			GameObject goItem = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabBattleLogPanel);
			uiStackPanelLog.AddChild(goItem.GetComponent<UIElement>());
			Helper.FindInChildren<UITextBlock>(goItem, "TextBlock: Time").Text = MenuMode_Helpers.FormatTime(attack.TimeStamp.SpanFromServer());
			Helper.FindInChildren<UITextBlock>(goItem, "TextBlock: Result").TextManagerMessage = attack.Defeated ? "PVP_BattleLog_Destroyed" : "PVP_BattleLog_Defended";
			Helper.FindInChildren<UITextBlock>(goItem, "TextBlock: Rewards").Text = string.Join(" ", attack.RewardDelta);
		}

		ModalTopStripDialog.ShowBackButton(null, true);
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
