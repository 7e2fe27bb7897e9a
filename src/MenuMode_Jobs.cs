/*
 * Jobs screen (mode jobs): the briefing of one mission, given by SetMissionData before entry (the
 * job list, the map's mission icons). Play enters the mission's selected stage and goes to the
 * job cards; while the job cards are switched off (the first card shuffle tutorial is pending) it
 * starts the mission straight away, as the job cards' Play does.
 */
using System;
using UnityEngine;

/// <summary>
/// Begin, Update and OnClickPlay all read missionData, so SetMissionData must be called before this
/// mode is entered.
/// </summary>
public sealed class MenuMode_Jobs : MenuMode
{
	public static readonly string modeScene = "MenuScene_Jobs";

	private MissionData missionData;

	private UITextBlock uiTextBlockName;
	private UITextBlock uiTextBlockStage;
	private XUIButton buttonPlay = new XUIButton();

	public void SetMissionData(MissionData missionData)
	{
		this.missionData = missionData;
	}

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiTextBlockName = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Name");
		uiTextBlockStage = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Stage");
		buttonPlay.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Play"), OnClickPlay, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		uiTextBlockName.Text = missionData.Name();
		// SelectedStage is zero-based and shown one-based: stage 0 displays as "1".
		uiTextBlockStage.Text = string.Format("{0}", missionData.SelectedStage() + 1);
		buttonPlay.InstallEventHandlers();

		// The briefing shows a back button and disables the bottom strip; End restores both.
		ModalTopStripDialog.ShowBackButton(null);
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		// The arrow shows only when the tutorial's focused mission UID equals this briefing's
		// mission.
		if (UITutorialArrowHelpers.GetFocusOn_Jobs_Play() == missionData.UID())
		{
			UITutorialArrow.Track(buttonPlay.GetUIButton(), UITutorialArrow.Position.LeftEdge, UITutorialArrow.ZTrack.Relative, 10);
		}
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();
		buttonPlay.RemoveEventHandlers();
		base.End(menuController, nextMode);
	}

	private void OnClickPlay(UIControl uiControl)
	{
		// Copied to a local so both callbacks keep the clicked mission, even if SetMissionData
		// replaces the field before the server replies.
		MissionData playData = missionData;
		MissionManager missionManager = MonoSingletonAuto<MissionManager>.Instance;
		UIHelper.ShowServerWaitDialog();
		missionManager.RequestEnterMission(playData.UID(), playData.SelectedStage(), delegate(bool error)
		{
			if (error)
			{
				UIHelper.DismissServerWaitDialog();
				ServerErrorHandler.ProcessServerError();
				return;
			}
			// With job cards enabled, the mission has been entered but not proceeded. The job
			// cards screen receives the same mission and continues from there.
			if (MonoSingleton<MenuController>.Instance.JobCardsUIEnabled)
			{
				UIHelper.DismissServerWaitDialog();
				MonoSingleton<MenuController>.Instance.RawLogicMode<MenuMode_JobCards>().SetMissionData(playData, false, false, null, null);
				MenuController.TransitionToMode(MenuController.MenuModes.jobCards);
				return;
			}
			// Otherwise a second request proceeds at once, passing the mission's entry gold cost.
			// The wait dialog stays up across both requests and is only dismissed in this inner
			// callback.
			missionManager.RequestProceedMission(playData.UID(), playData.SelectedStage(), false, playData.EntryRequirementsGoldCost(), delegate(bool proceedError)
			{
				UIHelper.DismissServerWaitDialog();
				if (proceedError)
				{
					ServerErrorHandler.ProcessServerError();
					return;
				}
				// Leaves the menus through the exit mode, then records the card snapshot.
				MenuController.SetMode(MenuController.MenuModes.exit);
				MonoSingletonAuto<ProfileManager>.Instance.SnapshotCards();
			});
		});
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
