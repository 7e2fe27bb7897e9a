using UnityEngine;
using System.Collections.Generic;

public sealed class LevelModeGameOver : LevelMode
{
	private float holdTimeMinimum = 1.0f;					// minimum time on results screen
	private float holdTimeMaximum = 1000.0f;				// maximum time waiting for a response from server
	
	public override void Begin( int prevMode )
	{
		//----------------------
		// Disable all the HUD we had
		HUDManager.DisableAllHUDs();
		
		//----------------------
		// Set player(s) into level complete state

		List<Player> looplist = EnemyManager.GetPlayerList();

		foreach( Player player in looplist ) {
			player.SetLevelComplete();
		}

		// Stop group sfx as there's been a leak
		Fabric.EventManager.Instance.PostEvent("Music/Mission", Fabric.EventAction.StopSound);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Boss", Fabric.EventAction.StopSound);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Xmas", Fabric.EventAction.StopSound);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Fail", Fabric.EventAction.StopSoundAtEndOfCurrentCycle);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Fail");
		LevelController.StopGroupSFX();
		Fabric.EventManager.Instance.PostEvent("Group_NSV", Fabric.EventAction.SetVolume, 0.0f);
		
        Fabric.EventManager.Instance.PostEvent("Amb/Frontend");

		HUDManager.Show("HUD_MissionComplete", true);

		LevelController.Instance.RequestEndMission();
	}

	public override void Update()
	{
		if(HUD_3DMissionComplete.Instance.SequenceComplete)
			LevelController.SetMode(LevelController.Mode.exit);
	}

	public override void End( int nextMode )
	{
	}
}
