/*
 * Job list screen (mode jobListV2), the Jobs tab of the bottom strip: one panel for each mission
 * that is running now, which opens that mission's briefing (jobs); and a collect button for the
 * results of played stages that wait to be collected (the tab's badge).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Panels are built only after the server's mission list arrives. jobButtons and jobUIDs are filled
/// in step, so index i of one belongs to index i of the other; Update relies on this to find the
/// tutorial's panel.
/// </summary>
public sealed class MenuMode_JobList_v2 : MenuMode
{
	public static readonly string modeScene = "MenuScene_JobList";

	private UIStackPanel uiStackPanelJobs;
	private XUIButton buttonCollect = new XUIButton();
	private List<XUIButton> jobButtons = new List<XUIButton>();
	/// <summary>
	/// Same length and order as jobButtons; holds the mission UID behind each panel.
	/// </summary>
	private List<string> jobUIDs = new List<string>();

	public static bool GetHasRewardsToBeCollected()
	{
		List<MetaStageResults> stageResults = MonoSingletonAuto<ProfileManager>.Instance.StageResults;
		// A null list counts as no results, as does an empty one.
		return stageResults != null && stageResults.Count > 0;
	}

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiStackPanelJobs = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Jobs");
		buttonCollect.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Collect"), OnClickCollect, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		buttonCollect.InstallEventHandlers();
		// Set from the current results on entry, and again after each collect.
		buttonCollect.SetVisibility(GetHasRewardsToBeCollected() ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed);

		UIHelper.ShowServerWaitDialog();
		// Panels are only built in this callback, after a successful enumeration. On error the
		// list stays empty and the shared server error handler takes over.
		MonoSingletonAuto<MissionManager>.Instance.EnumerateAvailableMissions(delegate(bool error)
		{
			UIHelper.DismissServerWaitDialog();
			if (error)
			{
				ServerErrorHandler.ProcessServerError();
				return;
			}
			PopulateJobs();
		});

		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		// The tutorial's arrow points at the panel of the mission it leads to.
		int focus = jobUIDs.IndexOf(UITutorialArrowHelpers.GetFocusOn_JobList_PanelUID());
		if (focus >= 0)
		{
			UITutorialArrow.Track(jobButtons[focus].GetUIButton(), UITutorialArrow.Position.LeftEdge, UITutorialArrow.ZTrack.Relative, 10);
		}
	}

	public override void End(MenuController menuController, int nextMode)
	{
		buttonCollect.RemoveEventHandlers();
		// Panel handlers are removed and panel objects destroyed, so each entry rebuilds the list
		// from fresh server data.
		ClearJobs();
		base.End(menuController, nextMode);
	}

	private void PopulateJobs()
	{
		// Clearing first keeps panels and lists from doubling if this runs again while the screen
		// is open.
		ClearJobs();
		MissionManager missionManager = MonoSingletonAuto<MissionManager>.Instance;
		// The missions that the map starts itself (the armoured car, the PVP attack, the Canada buildings) are no jobs.
		MetaConsts consts = MetaConstsManager.metaConsts;
		string[][] mapMissionUIDs = { consts.armouredCarMissionUIDs, consts.pvpMissionUIDs, consts.canadaPremiumMissionUIDs, consts.canadaNonPremiumMissionUIDs };
		for (int i = 0; i < missionManager.NumMissions; i++)
		{
			MissionData missionData = missionManager.Mission(i);
			// A mission is skipped if it is inactive, or if its UID is in any of the four map
			// arrays. Example: an active mission whose UID is listed in pvpMissionUIDs gets no
			// panel.
			if (!missionData.Active() || Array.Exists(mapMissionUIDs, uids => Array.IndexOf(uids, missionData.UID()) >= 0))
			{
				continue;
			}
			GameObject goPanel = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabJobPanelLite);
			uiStackPanelJobs.AddChild(goPanel.GetComponent<UIElement>());
			Helper.FindInChildren<UITextBlock>(goPanel, "TextBlock: Name").Text = missionData.Name();

			// missionData is declared inside the loop body, so each lambda captures its own
			// mission and each panel opens the briefing for that mission.
			XUIButton jobButton = new XUIButton(goPanel.GetComponent<UIButton>(), uiControl => MenuMode_MainMenu.ShowMissionDialog_Async(missionData), XUIButton.StateType.AnimateBorderColours);
			jobButton.InstallEventHandlers();
			jobButtons.Add(jobButton);
			// Added right after its button, keeping both lists the same length.
			jobUIDs.Add(missionData.UID());
		}
		// The UI root is updated after the panels are added so that the stack panel lays them out.
		MenuController.ForceUIRootUpdate(modeScene);
	}

	private void ClearJobs()
	{
		foreach (XUIButton jobButton in jobButtons)
		{
			jobButton.RemoveEventHandlers();
		}
		jobButtons.Clear();
		jobUIDs.Clear();
		uiStackPanelJobs.DestroyChildElements();
	}

	private void OnClickCollect(UIControl uiControl)
	{
		// Collects the first waiting result; the cards it gives are shown before the next one.
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		// The card snapshot is taken before the request. RewardCardHelper.GatherRewards in the
		// callback can then find the cards that this collect added.
		profileManager.SnapshotCards();
		RewardCardHelper rewardCardHelper = new RewardCardHelper();
		UIHelper.ShowServerWaitDialog();
		// StageResults[0] needs a non-empty list. The button is only made visible when
		// GetHasRewardsToBeCollected is true.
		profileManager.RequestCloseStageResults(profileManager.StageResults[0].UID, delegate(bool error)
		{
			UIHelper.DismissServerWaitDialog();
			if (error)
			{
				ServerErrorHandler.ProcessServerError();
				return;
			}
			// Recomputed after each collect, so the button collapses once the last waiting result
			// has been collected.
			buttonCollect.SetVisibility(GetHasRewardsToBeCollected() ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed);
			List<MetaCard> rewardCards = rewardCardHelper.GatherRewards();
			ModalCardRewardDialog modalDialog = ModalCardRewardDialog.FindDialogObject("UIRoot:CardRewardDialog");
			// The reward dialog appears only when cards were gained and the dialog can be placed;
			// otherwise the collect finishes silently.
			if (rewardCards.Count > 0 && modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				modalDialog.InvokeDialog_Generic(rewardCards, null);
			}
		});
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
