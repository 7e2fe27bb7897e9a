/*
 * Daily login rewards screen (mode dailyLogin), opened from the map's print factory while
 * DailyLoginManager is active: the coming days' make-it-rain (day and note value), what the last
 * collected day gave, and Start, which is open once the next day's start time has come. Start
 * sets up the cash swipe with the day's data; when its time is up the results are collected and
 * the days are shown again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_DailyLogin : MenuMode
{
	public static readonly string modeScene = "MenuScene_DailyLogin";

	/// <summary>
	/// Populate reads days 0 to 3 from GetActiveRewards, so that list must hold at least four
	/// entries.
	/// </summary>
	private const int shownDays = 4;

	private UITextBlock[] uiTextBlockDays = new UITextBlock[shownDays];
	private UITextBlock[] uiTextBlockDayCash = new UITextBlock[shownDays];
	private UITextBlock uiTextBlockLast;
	private UITextBlock uiTextBlockTime;
	private UITextBlock uiTextBlockCash;
	private XUIButton buttonStart = new XUIButton();

	/// <summary>
	/// The start time of the next day; Start is enabled only once this time has passed.
	/// </summary>
	private ServerTime nextStartTime;

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		for (int i = 0; i < shownDays; i++)
		{
			// The scene holds one grid per slot, named "Grid: Day 0" to "Grid: Day 3", each with
			// its own day and cash text.
			GameObject goDay = Helper.FindInChildren(goRoot, "Grid: Day " + i);
			uiTextBlockDays[i] = Helper.FindInChildren<UITextBlock>(goDay, "TextBlock: Day");
			uiTextBlockDayCash[i] = Helper.FindInChildren<UITextBlock>(goDay, "TextBlock: Cash");
		}
		uiTextBlockLast = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Last");
		uiTextBlockTime = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Time");
		uiTextBlockCash = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: RainCash");
		buttonStart.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Start"), OnClickStart, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		Populate();
		buttonStart.InstallEventHandlers();

		ModalTopStripDialog.ShowBackButton(null);
		ModalBottomStripDialog.Disable();
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	/// <summary>
	/// Runs every frame: while the cash swipe plays it shows the cash collected so far, and
	/// otherwise it updates Start and the countdown.
	/// </summary>
	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		CashSwipe cashSwipe = MonoSingleton<CashSwipe>.Instance;
		if (cashSwipe.Playing)
		{
			uiTextBlockCash.Text = string.Format("{0}", cashSwipe.Cash);
			// Returning here skips RefreshStart, so Start stays as OnClickStart left it for as
			// long as the swipe plays.
			return;
		}
		RefreshStart();
	}

	private void RefreshStart()
	{
		// Example: with 1 h 5 min 9 s to go the button is off and the time reads "01:05:09"; once
		// the time has passed the button is on and the text is empty.
		bool canStart = nextStartTime.IsInThePast();
		buttonStart.EnableButton(canStart);
		uiTextBlockTime.Text = canStart ? string.Empty : MenuMode_Helpers.FormatTime(nextStartTime.SpanToServer());
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();
		ModalBottomStripDialog.Enable();
		buttonStart.RemoveEventHandlers();
		base.End(menuController, nextMode);
	}

	private void Populate()
	{
		DailyLoginManager dailyLoginManager = MonoSingletonAuto<DailyLoginManager>.Instance;
		IList<DailyLoginDisplay> days = dailyLoginManager.GetActiveRewards();
		for (int i = 0; i < shownDays; i++)
		{
			// Each slot shows the day and the note value from that day's make-it-rain data.
			uiTextBlockDays[i].Text = string.Format("{0}", days[i].rainData.day);
			uiTextBlockDayCash[i].Text = string.Format("{0}", days[i].rainData.cashValue);
		}
		// days[0] is the next day to be played, so its start time controls Start.
		nextStartTime = days[0].startTime;
		RefreshStart();

		IList<DailyLoginDisplay> completed = dailyLoginManager.GetCompletedRewards();
		// Shows the cash from the first completed entry, or nothing when no day has been
		// completed.
		uiTextBlockLast.Text = (completed.Count > 0) ? string.Format("{0}", completed[0].cash) : string.Empty;
		// Cleared here; Update fills it in while a swipe is playing.
		uiTextBlockCash.Text = string.Empty;
	}

	private void OnClickStart(UIControl uiControl)
	{
		// Update calls RefreshStart on each frame in which no swipe plays, so this state holds
		// only until then.
		buttonStart.DisableButton();
		// The end callback is set before the request, so it is in place whenever the rain ends.
		MonoSingleton<CashSwipe>.Instance.onRainEnded = OnRainEnded;
		MonoSingletonAuto<DailyLoginManager>.Instance.RequestStartMakeItRain(delegate(bool error)
		{
			if (error)
			{
				// Only a failed start is handled here; the rest of the round comes through
				// OnRainEnded.
				ServerErrorHandler.ProcessServerError();
			}
		});
	}

	private void OnRainEnded(bool error)
	{
		if (error)
		{
			ServerErrorHandler.ProcessServerError();
			return;
		}
		// Reading the days again refreshes the slots, the last result and nextStartTime after the
		// round.
		Populate();
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
