/*
 * Cinema screen (mode cinema): the map and the health dialog open it when a rewarded video is
 * available; it plays the video through MenuController.PlayUIAdMovie, with the screen it came
 * from put away behind it, and goes back when the video ends.
 */
using System;
using UnityEngine;

public sealed class MenuMode_Cinema : MenuMode
{
	public static readonly string modeScene = "MenuScene_Cinema";

	private int cameFromMode;

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		cameFromMode = prevMode;
		ModalBottomStripDialog.Disable();
		MonoSingletonAuto<AnalyticsDataManager>.Instance.CinemaAdAvailable();

		GameObject cameFromRoot = MenuController.GetSceneRootNode(MenuController.LogicModePrimaryMenuScene((MenuController.MenuModes)cameFromMode));
		GameObject[] currentRoots = (cameFromRoot != null) ? new GameObject[] { cameFromRoot } : new GameObject[0];
		menuController.PlayUIAdMovie(currentRoots, OnAdMovieEnded);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalBottomStripDialog.Enable();
		base.End(menuController, nextMode);
	}

	private bool OnAdMovieEnded(bool adShown)
	{
		if (adShown)
		{
			MonoSingletonAuto<AnalyticsDataManager>.Instance.CinemaAdCompleted();
		}
		MenuController.TransitionToPreviousMode();
		return adShown;
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
