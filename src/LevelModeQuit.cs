/*
 * Ends a mission without a results screen: on entry it disables every HUD, marks each player
 * level-complete, stops all mission music and group sound effects, mutes Group_NSV, starts
 * frontend ambience and requests the mission end.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class LevelModeQuit : LevelMode
{
	
	public override void Begin( int prevMode )
	{
		HUDManager.DisableAllHUDs();
		
		List<Player> looplist = EnemyManager.GetPlayerList();

		foreach(Player player in looplist) {
			player.SetLevelComplete();
		}
		
		// Stop group sfx as there's been a leak
		Fabric.EventManager.Instance.PostEvent("Music/Mission", Fabric.EventAction.StopSound);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Boss", Fabric.EventAction.StopSound);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Xmas", Fabric.EventAction.StopSound);
		Fabric.EventManager.Instance.PostEvent("Music/Mission_Fail", Fabric.EventAction.StopSound);
		LevelController.StopGroupSFX();
		Fabric.EventManager.Instance.PostEvent("Group_NSV", Fabric.EventAction.SetVolume, 0.0f);

        Fabric.EventManager.Instance.PostEvent("Amb/Frontend");

		LevelController.Instance.RequestEndMission();
	}

	public override void Update()
	{
		// Unlike results and game-over modes, no HUD sequence is awaited, so exit starts on the
		// first update.
		LevelController.SetMode(LevelController.Mode.exit);
	}

	public override void End( int nextMode )
	{
	}
}
