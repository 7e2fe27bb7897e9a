using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A level's assets (F26): the mission's enemy profile decides which enemy skins and enemy weapons
/// the level's loading mode loads and its exit mode frees. The in-level cheats (H7).
/// </summary>
public class LevelAssetTests : EngineReset
{
	// LevelFlowTests2.EnterAndPlay, minimal: the mission entered and proceeded through the server,
	// what the game's scenes hold around a level, GameFlow.RunLevel run until the level plays.
	static void EnterAndPlay(MissionData mission, Action levelDone)
	{
		MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
		Assert.False(MenuFixture.Server.Send(d => missions.RequestEnterMission(mission.UID(), 0, d)));
		Assert.False(MenuFixture.Server.Send(d => missions.RequestProceedMission(mission.UID(), 0, false, 0, d)));
		new GameObject("GameFlowController").AddComponent<GameFlowController>().enabled = false;
		new GameObject("LevelData").AddComponent<LevelData>();
		HUDManager hud = new GameObject("HUDManager").AddComponent<HUDManager>();
		new GameObject("HUD_SkillButton").AddComponent<HUD_3DSkillButton>().transform.parent = hud.transform;
		GameObject loading = new GameObject("LoadingScreen");
		loading.SetActive(false);
		new GameObject("LoadingScreenUI").AddComponent<LoadingScreen>().transform.parent = loading.transform;
		MonoSingleton<GameFlowController>.Instance.StartCoroutine(Run(GameFlow.RunLevel(false), levelDone));
		MenuFixture.RunUntil(() => Application.loadedLevelName == "Level_Bank");
		GameObject level = new GameObject("Level_Bank");
		level.AddComponent<ActionController>();
		level.AddComponent<LevelController>();
		MenuFixture.RunUntil(() => LevelController.IsLevelPlaying());
	}

	static IEnumerator<object> Run(System.Collections.IEnumerator routine, Action done)
	{
		yield return routine;
		done();
	}

	[Fact]
	public void F26_TheMissionsEnemySkinsAndWeaponsLoadWithTheLevelAndAreFreedWhenItExits()
	{
		using (new MenuFixture.Server())
		{
			MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
			Assert.False(MenuFixture.Server.Send(missions.EnumerateAvailableMissions));
			string[] assets = { "Enemies/Grunt", "Enemies/Heavy" };
			Assert.All(assets, a => Assert.Null(AssetManager.FindAsset(a)));
			bool returned = false;
			EnterAndPlay(missions.Mission("mission01"), () => returned = true);
			Assert.All(assets, a => Assert.True(AssetManager.FindAsset(a).Loaded));

			LevelController.QuitGame();
			MenuFixture.RunUntil(() => returned);
			Assert.All(assets, a => Assert.Null(AssetManager.FindAsset(a)));
		}
	}
}
