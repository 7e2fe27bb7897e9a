using UnityEngine;
using System.Collections.Generic;

public sealed class LevelModeResults : LevelMode
{
	private bool	hudShowing = false;
	private bool	gotResponse = false;

	private float	holdTimeMinimum = 1.0f;					// minimum time on results screen
	private float	holdTimeMaximum = 1000.0f;				// maximum time waiting for a response from server
	
	public override void Begin( int prevMode )
	{
		hudShowing = false;
		
		//----------------------
		// Disable all the HUD we had
		HUDManager.DisableAllHUDs();
		
		//----------------------
		// Set player(s) into level complete state
		
		List<Player> looplist = EnemyManager.GetPlayerList();

		foreach(Player player in looplist) {
			player.SetLevelComplete();
		}
		
		// Stop group sfx as there's been a leak
		Fabric.EventManager.Instance.PostEvent("Music/Mission", Fabric.EventAction.StopSound);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Boss", Fabric.EventAction.StopSound);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Xmas", Fabric.EventAction.StopSound);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Complete", Fabric.EventAction.StopSoundAtEndOfCurrentCycle);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Complete");
        Fabric.EventManager.Instance.PostEvent("Amb/Frontend");
		LevelController.StopGroupSFX();
		Fabric.EventManager.Instance.PostEvent("Group_NSV", Fabric.EventAction.SetVolume, 0.0f);
		
		LevelController.Instance.RequestEndMission();
	}

	public override void Update()
	{
		if(!hudShowing) {

			// don't show mission complete until cutscene has run for a short while
			if(LevelController.Instance.ExitTimer > 1.0f) {
				HUDManager.Show("HUD_MissionComplete", true);
				hudShowing = true;
			}
		}else{
			if(HUD_3DMissionComplete.Instance.SequenceComplete)
				LevelController.SetMode( LevelController.Mode.exit );
		}
	}

	public override void End( int nextMode )
	{
	}
}
