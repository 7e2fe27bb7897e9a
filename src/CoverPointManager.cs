using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cover points of a level: the first one, the move to the next one, and the texts shown at
/// them. The cover points follow each other in the level's hierarchy order; when the action
/// scene of the active one completes, the players move on to the next, and the level is won at
/// the last one (or at one marked as the end of the level).
/// </summary>
public class CoverPointManager : MonoSingletonAuto<CoverPointManager>
{
	public Dictionary<string, string> coverpointTextDictionary = new Dictionary<string, string>();

	private bool selectingNextCoverPoint = false;
	private CoverPoint nextCoverPoint = null;

	public CoverPoint InitialCoverPoint()
	{
		CoverPoint[] coverPoints = LevelCoverPoints();
		return coverPoints.Length == 0 ? null : coverPoints[0];
	}

	public bool SelectingNextCoverPoint()
	{
		return selectingNextCoverPoint;
	}

	public void ActivateCoverPointCamera(CoverPoint coverPoint)
	{
		CameraTrigger[] triggers = coverPoint.GetComponentsInChildren<CameraTrigger>(true);
		if (triggers.Length > 0 && triggers[0].moveToCoverPointInfo != null)
		{
			triggers[0].MoveToCoverPoint(coverPoint == InitialCoverPoint());
		}
	}

	/// <summary>
	/// Makes the cover point the active one: its action scene starts, and the players take their
	/// cover there (the main player at the cover point's first positioner).
	/// </summary>
	public void ActivateCoverPoint(CoverPoint coverPoint)
	{
		selectingNextCoverPoint = false;
		nextCoverPoint = null;
		MissionManager.ActiveCoverPoint = coverPoint;
		if (coverPoint.actionScene != null)
		{
			coverPoint.actionScene.SetActive(true);
		}

		GameObject mainCover = coverPoint.GetMainPlayerCover();
		foreach (Player player in FindObjectsOfType<Player>())
		{
			player.SetNewCover(coverPoint);
			if (player == Player.mainPlayerStatic && mainCover != null)
			{
				player.StartCoverPointSequence(CoverInitialisation(coverPoint, mainCover.GetComponent<CoverPointPositioner>()), true);
			}
		}
	}

	/// <summary>The raid boss is dead: the mission is won.</summary>
	public void BossIsDead()
	{
		if (LevelController.IsLevelPlaying())
		{
			LevelController.EndLevel(LevelController.LevelExitReason.missionComplete);
		}
	}

	public void Update()
	{
		if (!LevelController.IsLevelPlaying())
		{
			return;
		}
		if (selectingNextCoverPoint)
		{
			ActivateCoverPoint(nextCoverPoint);
			return;
		}
		CoverPoint active = MissionManager.ActiveCoverPoint;
		if (active == null)
		{
			return;
		}
		if (active.endOfLevelCoverPoint)
		{
			LevelController.EndLevel(LevelController.LevelExitReason.missionComplete);
			return;
		}
		ActionSceneCounter counter = (active.actionScene == null) ? null : active.actionScene.GetComponentInChildren<ActionSceneCounter>();
		if (counter == null || !counter.Complete)
		{
			return;
		}

		CoverPoint[] coverPoints = LevelCoverPoints();
		int index = Array.IndexOf(coverPoints, active);
		if (index < 0 || index + 1 >= coverPoints.Length)
		{
			LevelController.EndLevel(LevelController.LevelExitReason.missionComplete);
			return;
		}
		nextCoverPoint = coverPoints[index + 1];
		selectingNextCoverPoint = true;
		foreach (Player player in FindObjectsOfType<Player>())
		{
			player.StartSelectingNextCoverPoint();
		}
		ActivateCoverPointCamera(nextCoverPoint);
	}

	private CoverPoint[] LevelCoverPoints()
	{
		return LevelController.Instance.GetComponentsInChildren<CoverPoint>(true);
	}

	private static PlayerCoverPointInitialisation CoverInitialisation(CoverPoint coverPoint, CoverPointPositioner positioner)
	{
		PlayerCoverPointInitialisation init = new PlayerCoverPointInitialisation();
		init.position = positioner.transform.position;
		init.rotation = positioner.transform.rotation;
		init.rightHandCover = positioner.rightHandCover;
		init.standingCover = positioner.standingCover;
		init.view1stPerson = positioner.view1stPerson;
		init.noCover = positioner.noCover;
		init.inactivePlayer = positioner.inactivePlayer;
		init.coverAnimType = positioner.coverAnimType;
		init.coverAnimTypeFemale = positioner.coverAnimTypeFemale;
		init.movingCover = coverPoint.movingCover;
		init.vSceneCentre = (coverPoint.actionScene != null) ? coverPoint.actionScene.transform.position : coverPoint.transform.position;
		init.bForceFirstFrameRender = positioner.forceFirstFrameRender;
		init.forceToDefaultWeapon = positioner.forceToDefaultWeapon;
		return init;
	}
}
