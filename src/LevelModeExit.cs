using UnityEngine;
using System.Collections;

public sealed class LevelModeExit : LevelMode
{
    /// <summary>
    /// Routine to exit a level and leave back to main menu
	/// Does a bunch of cleanup stuff, unloading the scene and stopping sounds and music and transitioning back to main menu
    /// </summary>
    private IEnumerator ExitLevel()
    {
		//-----------------
		// Transition out
		
        // Stop group sfx when exiting
        Fabric.EventManager.Instance.PostEvent("Music/Mission", Fabric.EventAction.StopSound);
        Fabric.EventManager.Instance.PostEvent("Music/Mission_Boss", Fabric.EventAction.StopSound);
        Fabric.EventManager.Instance.PostEvent("Music/Mission_Xmas", Fabric.EventAction.StopSound);
        LevelController.StopGroupSFX();
		Fabric.EventManager.Instance.PostEvent("Group_NSV", Fabric.EventAction.SetVolume, 0.0f);

        LevelController.ShowPauseButton(false);

		TransitionManager.StartTransitionOutAndHold(TransitionManager.Type.fade);
		while(TransitionManager.TransitionComplete() == false) yield return Core.WaitForEndOfFrame;		
		
        LevelController.EnableChildren(false);
        yield return Core.WaitForEndOfFrame;
		
        bool activityView = false;

        if (!GameFlowController.ForceRestart) {
    		// Watch out for a response and show the activity indicator
    		// if we wait too long
    		while(MonoSingleton<LevelController>.Instance.ExitResponseValid == false) {
                if(activityView == false && MonoSingleton<LevelController>.Instance.ExitTimer > 3.0f) {
    				activityView = true;
    				ActivityIndicatorView.StartActivityIndicator(0.5f,0.9f);
    			}

    			yield return Core.WaitForEndOfFrame;
    		}
        }

		ActivityIndicatorView.StopActivityIndicator();
		
        SceneManager.FlushPartitions();
		SceneManager.ObjectPools.ReleaseAllPools();
		
		while(LevelController.Instance.RunningCoroutines() > 1)
		{
			yield return null;
		}
		
		EventManager.BroadcastEvent("OnStartLevelExit", LevelController.Instance);
		//=================================================
		// Release the action controller
        if (MonoSingleton<ActionController>.ValidInstance())
        {
            yield return StartCoroutine(MonoSingleton<ActionController>.Instance.ReleaseLevel());
        }
        else
        {
            Debug.LogError("******** OMG ACTION CONTROLLER IS INVALID!!!!! ********");
        }

        SceneGroup myGroup = LevelController.AttachedSceneGroup;
        myGroup.Unload(true);

        yield return StartCoroutine(MonoSingletonAuto<GameAssetManager>.Instance.TryUnloadLevelAssets());

		EventManager.BroadcastEvent("OnLevelExit", LevelController.Instance);
        LevelController.StopGroupSFX();
        LevelController.SetComplete();
        yield break;
    }
	
	//=================================================================================

	public override void Begin( int prevMode )
	{
        StartCoroutine(ExitLevel());
	}

	public override void Update()
	{
		LevelController.ShowPauseButton(false);
	}

	public override void End(int nextMode)
	{
		HUDManager.Hide("HUD_MissionComplete");
	}
}
