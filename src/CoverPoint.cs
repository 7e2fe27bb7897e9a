using System;
using UnityEngine;

/// <summary>
/// A place the player takes cover at: its action scene, the trigger that moves the camera there
/// and its flags.
/// </summary>
public class CoverPoint : MonoBehaviour
{
	/// <summary>The camera move used when the player dies at this cover point.</summary>
	[Serializable]
	public class ActionTrigger
	{
		public MoveToCoverPointInfo moveToDeathCamInfo;
	}

	public ActionTrigger actionTrigger;
	public GameObject actionScene;
	public bool movingCover = false;
	public bool delayEndOfCoverpoint = false;
	public bool endOfLevelCoverPoint = false;
	public bool showPlayerHUDs = true;

	/// <summary>The place of the main player at this cover point (its first positioner).</summary>
	public GameObject GetMainPlayerCover()
	{
		CoverPointPositioner[] positioners = GetComponentsInChildren<CoverPointPositioner>(true);
		return positioners.Length == 0 ? null : positioners[0].gameObject;
	}

	/// <summary>Makes the camera that this cover point moves to end where the main camera is now.</summary>
	public void UpdateCoverPointCameraToMainCamera()
	{
		CameraTrigger[] triggers = GetComponentsInChildren<CameraTrigger>(true);
		CameraTrigger trigger = triggers.Length == 0 ? null : triggers[0];
		Camera mainCamera = Camera.main;
		if (trigger == null || trigger.moveToCoverPointInfo == null || trigger.GetEndCamera() == null || mainCamera == null)
		{
			return;
		}
		Camera endCamera = trigger.GetEndCamera();
		endCamera.transform.position = mainCamera.transform.position;
		endCamera.transform.rotation = mainCamera.transform.rotation;
		endCamera.fieldOfView = mainCamera.fieldOfView;
	}
}
