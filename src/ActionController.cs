using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Builds and releases the action content of a level.
/// </summary>
public class ActionController : MonoSingleton<ActionController>
{
	/// <summary>
	/// Looking itself up caches the instance, so the level modes' ValidInstance() checks see the
	/// level's ActionController.
	/// </summary>
	public void Awake()
	{
		_ = Instance;
	}

	/// <summary>
	/// Every cover point's action scene starts switched off: the cover point manager switches
	/// each on when its cover point becomes active.
	/// </summary>
	public IEnumerator CreateLevel()
	{
		MissionManager.ActiveCoverPoint = null;
		DisableActionScenes();
		yield return null;
	}

	public IEnumerator ReleaseLevel()
	{
		DisableActionScenes();
		MissionManager.ActiveCoverPoint = null;
		yield return null;
	}

	private void DisableActionScenes()
	{
		foreach (CoverPoint coverPoint in LevelController.Instance.GetComponentsInChildren<CoverPoint>(true))
		{
			if (coverPoint.actionScene != null)
			{
				coverPoint.actionScene.SetActive(false);
			}
		}
	}
}
