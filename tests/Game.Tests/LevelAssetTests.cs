using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A level's assets: the mission's enemy profile (HeistMissions.JSON) decides which enemy skins the
/// level's loading mode loads and its exit mode frees. A new player's own weapon and the in-level debug
/// cheats in a played level.
/// </summary>
public class LevelAssetTests : EngineReset
{
	// MissionLevelFlowTests.EnterAndPlay, minimal: the mission entered and proceeded through the server, what the
	// game's scenes hold around a level, GameFlow.RunLevel run until the level plays; fill adds what the level
	// scene's root holds besides its controllers.
	static void EnterAndPlay(string missionUID, Action levelDone, Action<GameObject> fill = null)
	{
		MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
		Assert.False(MenuFixture.Server.Send(missions.EnumerateAvailableMissions));
		Assert.False(MenuFixture.Server.Send(d => missions.RequestEnterMission(missionUID, 0, d)));
		Assert.False(MenuFixture.Server.Send(d => missions.RequestProceedMission(missionUID, 0, false, 0, d)));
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
		if (fill != null)
		{
			fill(level);
		}
		MenuFixture.RunUntil(() => LevelController.IsLevelPlaying());
	}

	static IEnumerator<object> Run(System.Collections.IEnumerator routine, Action done)
	{
		yield return routine;
		done();
	}

	[Fact]
	public void TheMissionsEnemySkinsLoadWithTheLevelAndAreFreedWhenItExits()
	{
		using (new MenuFixture.Server())
		{
			string[] assets = { "Enemies/Grunt", "Enemies/Heavy" };
			Assert.All(assets, a => Assert.Null(AssetManager.FindAsset(a)));
			bool returned = false;
			EnterAndPlay("mission02", () => returned = true);
			Assert.All(assets, a => Assert.True(AssetManager.FindAsset(a).Loaded));

			LevelController.QuitGame();
			MenuFixture.RunUntil(() => returned);
			Assert.All(assets, a => Assert.Null(AssetManager.FindAsset(a)));
		}
	}

	// The main player in the level's first cover: its body rig, its weapon's parts and the weapon data as Boot loads
	// them, the debug options, camera and bullets that the other scenes hold; the level root holds the AI managers,
	// the cover point and the player, which the level's loading gives its body and weapon.
	static Player PlayerInCover()
	{
		PlayerTests.BodyRig(PlayerTests.MaleRig);
		PlayerTests.WeaponParts();
		WeaponDatabase.LoadData();
		MenuFixture.RunUntil(() => WeaponDatabase.GetWeaponByID(1103) != null);
		new GameObject("HUD_DebugOptions").AddComponent<HUD_DebugOptions>();
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 1f, -2f);
		CharacterGameplayTests.WeaponResources(new GameObject("Bullet", typeof(PoolObject), typeof(Projectile)));
		Player player = null;
		EnterAndPlay("mission01", delegate { }, level =>
		{
			MenuFixture.Add(level, "AIBrainManager").AddComponent<AIBrainManager>();
			MenuFixture.Add(level, "AIAlertManager").AddComponent<AIAlertManager>();
			CoverPoint cover = MenuFixture.Add<CoverPoint>(level, "CoverPoint0");
			MenuFixture.Add<CoverPointPositioner>(cover.gameObject, "Positioner").coverAnimType = 0;
			cover.actionScene = MenuFixture.Add(cover.gameObject, "ActionScene0");
			cover.actionScene.AddComponent<ActionSceneCounter>().numCompletionsRequired = 1;
			player = MenuFixture.Add<Player>(level, "MainPlayer");
			player.gameObject.AddComponent<Health>();
		});
		// the cover animations play out as the animator controller would play them
		MenuFixture.Frames(2);
		Assert.Equal((int)Player.PlayerMode.LevelEnterCover, player.logicController.GetLogicMode());
		player.anim.Play(Player.START);
		MenuFixture.Frames(1);
		player.anim.Play(Player.Idle);
		MenuFixture.Frames(2);
		Assert.Equal((int)Player.PlayerMode.Idle, player.logicController.GetLogicMode());
		return player;
	}

	// What a shot of the profile's weapon deals: the damage strings of the part cards that its weapon card holds,
	// with the profile's attack added per ten shots a second of the weapon's rate of fire.
	static float ShotDamage()
	{
		ProfileManager pm = ProfileManager.Instance;
		DamageHandler parts = new DamageHandler();
		parts.ParseAttacker(string.Join(" ", Array.ConvertAll(pm.FindCard(pm.GetWeapon()).Data,
			id => CardDefinitionManager.Instance.CardDefinitionFromExternalID<WeaponCraftPartCardDefinition>(pm.FindCard((MetaID)id).externalID).damageString)), null);
		return parts.GetResolvedDamage() + (int)(pm.AttributeAttackRemapValue() * 10f / parts.GetResolvedDamage("rof"));
	}

	// A new player, logged in as the game logs in, plays mission01 with the weapon that its new profile holds: a touch
	// on the enemy fires it, each shot with the damage of its parts.
	[Fact]
	public void ANewPlayersTouchOnAnEnemyFiresTheProfilesOwnWeaponWithTheDamageOfItsParts()
	{
		using (new MenuFixture.Server())
		{
			Player player = PlayerInCover();
			Health enemy = PlayerControlTests.Enemy("Grunt", new Vector3(0f, 0f, 10f)).healthComponent;
			WeaponProjectile weapon = player.scriptWeapon[0];
			Assert.Equal(ProfileManager.Instance.PlayerWeaponID(), weapon.WeaponDBInstance.externalID);
			int clip = weapon.GetCurrentClipAmmo();
			Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0f));
			Input.PressMouseButton(0);
			MenuFixture.Frames(10);
			Input.ReleaseMouseButton(0);
			MenuFixture.Frames(10);
			int shots = clip - weapon.GetCurrentClipAmmo();
			Assert.True(shots > 0);
			Assert.Equal(100f - shots * ShotDamage(), enemy.health);
		}
	}

	// The debug options object of the scene sets the forced aim: the point that the right button fixes is
	// where the player's shots go while the touch aims elsewhere (without it, they go where the touch is).
	[Fact]
	public void WithTheForcedAimCheatTheShotsStayOnThePointTheRightButtonFixedWhereverTheTouchMoves()
	{
		using (new MenuFixture.Server())
		{
			Player player = PlayerInCover();
			Health enemy = PlayerControlTests.Enemy("Grunt", new Vector3(0f, 0f, 10f)).healthComponent;
			HUD_DebugOptions.Instance.forceAimMode = true;
			Vector3 centre = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
			Input.SetMousePosition(centre);
			Input.PressMouseButton(0);
			Input.PressMouseButton(1);
			MenuFixture.Frames(3);
			Input.ReleaseMouseButton(1);
			Input.SetMousePosition(centre + new Vector3(Screen.width / 3, 0f, 0f));
			MenuFixture.Frames(5);
			float health = enemy.health;
			MenuFixture.Frames(10);
			Input.ReleaseMouseButton(0);
			MenuFixture.Frames(5);
			Assert.True(enemy.health < health);
		}
	}
}
