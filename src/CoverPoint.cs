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

	public GameObject GetMainPlayerCover()
	{
		throw new NotImplementedException();
	}

	public void UpdateCoverPointCameraToMainCamera()
	{
		throw new NotImplementedException();
	}
}
