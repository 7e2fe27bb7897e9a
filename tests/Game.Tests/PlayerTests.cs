using System;
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using Xunit;
using ZALVATIA;

/// <summary>Player jobs in a level the test makes, for a profile logged in to the in-process server.</summary>
public class PlayerTests : EngineReset, IDisposable
{
	Server server;

	public void Dispose()
	{
		if (server != null)
		{
			server.Stop();
			ServerDataManager.ServerURL = ServerDataManager.DefaultServerURL;
		}
	}

	static void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(20);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			PlayerLoop.RunFrame(0.05f);
			System.Threading.Thread.Sleep(1);
		}
	}

	static IEnumerator<object> Run(System.Collections.IEnumerator routine, Action done)
	{
		yield return routine;
		done();
	}

	internal const string MaleRig = "Assets/Rigs/Players/PLRM/PLRM_Default.prefab", FemaleRig = "Assets/Rigs/Players/PLRF/PLRF_Default.prefab";

	// The body rig that the asset bundles would hold under each of the given rig paths: an animator, its mesh and a
	// root bone with the head at head height and the left foot.
	internal static void BodyRig(params string[] paths)
	{
		GameObject rig = new GameObject("Rig", typeof(Animator));
		GameObject root = MenuFixture.Add(rig, "Root");
		MenuFixture.Add(root, "Head").transform.localPosition = new Vector3(0f, 1.6f, 0f);
		MenuFixture.Add(root, "L_Foot");
		MenuFixture.Add<SkinnedMeshRenderer>(rig, "Mesh");
		foreach (string path in paths)
		{
			typeof(AssetRef).GetProperty("Asset").SetValue(AssetManager.LoadAsset(path), rig);
		}
	}

	// The part prefabs that the asset bundles would hold under the paths of the profile weapon's parts, each with
	// the tip locator that the weapon's shots leave from.
	internal static void WeaponParts()
	{
		foreach (string path in MonoSingletonAuto<MetaWeaponManager>.Instance.EnumeratePlayerMetaWeaponAssets())
		{
			GameObject part = new GameObject(path);
			MenuFixture.Add(part, "locator_WeaponTip");
			typeof(AssetRef).GetProperty("Asset").SetValue(AssetManager.LoadAsset(path), part);
		}
	}

	// Logs in and runs Boot's card validation, which gives a new profile its body card.
	void LogIn()
	{
		server = MenuFixture.StartServer();
		new GameObject("SocialHelper").AddComponent<ZALVATIAUnitySocialHelper>();
		ProfileManager pm = ProfileManager.Instance;
		pm.ForceRestart();
		pm.StartCoroutine(pm.WaitForInit());
		RunUntil(() => pm.logInStatus == ProfileManager.LogInStatus.Ended || pm.logInStatus == ProfileManager.LogInStatus.Failed);
		Assert.Equal(ProfileManager.LogInStatus.Ended, pm.logInStatus);
		bool validated = false;
		pm.StartCoroutine(Run(MonoSingletonAuto<CharacterManager>.Instance.ValidateCards_Async(), () => validated = true));
		RunUntil(() => validated);
		BodyRig(MaleRig, FemaleRig);
		// Boot's second file set: the weapon card data.
		WeaponDatabase.LoadData();
		RunUntil(() => WeaponDatabase.GetWeaponByID(1103) != null);
		bool loaded = false;
		pm.StartCoroutine(Run(MonoSingletonAuto<PlayerManager>.Instance.LoadPlayer_Async(CraftCharacterContext.Player), () => loaded = true));
		RunUntil(() => loaded);
	}

	// The level as its scene holds it: the HUD manager, the main camera, the level root with its
	// controllers, the AI brain manager and one cover point with its action scene.
	static Player MakePlayer()
	{
		new GameObject("HUDManager").AddComponent<HUDManager>();
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject level = new GameObject("Level");
		new GameObject("AIBrainManager").transform.parent = level.transform;
		level.transform.Find("AIBrainManager").gameObject.AddComponent<AIBrainManager>();
		new GameObject("HUD_DebugOptions").AddComponent<HUD_DebugOptions>();
		GameObject cover = new GameObject("CoverPoint0");
		cover.transform.parent = level.transform;
		GameObject scene = new GameObject("ActionScene0");
		scene.transform.parent = cover.transform;
		scene.AddComponent<ActionSceneCounter>().numCompletionsRequired = 1;
		cover.AddComponent<CoverPoint>().actionScene = scene;
		level.AddComponent<ActionController>();
		level.AddComponent<LevelController>();
		GameObject main = new GameObject("MainPlayer");
		main.AddComponent<Health>();
		return main.AddComponent<Player>();
	}

	[Fact]
	public void ThePlayerSpawnsWithItsBodyAndWeaponWaitsInTheIntroAndStartsWithTheProfilesHealthAndAFullClip()
	{
		LogIn();
		Player player = MakePlayer();
		player.CreateSkinAndWeapon();
		PlayerLoop.RunFrame(0.05f);
		Assert.True(player.IsActive());
		Assert.NotNull(player.transform.Find("Rig(Clone)"));
		Assert.Equal(ProfileManager.Instance.PlayerWeaponID(), player.scriptWeapon[0].WeaponDBInstance.externalID);
		PlayerLoop.RunFrame(0.05f);
		Assert.Equal((int)Player.PlayerMode.LevelIntro, player.logicController.GetLogicMode());

		LevelController.AwakeLevel();
		PlayerLoop.RunFrame(0.05f);
		PlayerLoop.RunFrame(0.05f);
		// The start sets up health and ammo, then walks into the level's first cover point.
		Assert.Equal((int)Player.PlayerMode.LevelEnterCover, player.logicController.GetLogicMode());
		ProfileManager pm = ProfileManager.Instance;
		Assert.Equal(pm.Health(), player.GetHealth(), 0.01f);
		Assert.Equal(player.scriptWeapon[0].WeaponDBInstance.clipCapacity, player.scriptWeapon[0].GetCurrentClipAmmo());
	}

	// An enemy's blow as AIAction_Melee or a projectile hands it to the main player's Hit.
	static HitInfo Blow(Player player, HitInfo.DamageType type, float damage)
	{
		DamageHandler attack = new DamageHandler();
		attack.ParseAttacker("BASE=" + damage, null);
		HitInfo hit = new HitInfo { ignoreHit = false, attackDamageHandler = attack, damageType = type, receiverDamageHandler = player.damageHandlerRef, hitPoint = player.GetHeadPos() };
		player.Hit(hit);
		return hit;
	}

	[Fact]
	public void InCoverAShotMissesAndAMeleeBlowHurtsThroughTheArmour()
	{
		LogIn();
		Player player = MakePlayer();
		player.CreateSkinAndWeapon();
		PlayerLoop.RunFrame(0.05f);
		LevelController.AwakeLevel();
		PlayerLoop.RunFrame(0.05f);
		PlayerLoop.RunFrame(0.05f);
		Assert.Equal(EnemyManager.GetMainPlayer(), player);
		float full = player.GetHealth();

		Assert.True(Blow(player, HitInfo.DamageType.HeadShot, 30f).ignoreHit);
		Assert.Equal(full, player.GetHealth());

		Assert.False(Blow(player, HitInfo.DamageType.Melee, 30f).ignoreHit);
		float hurt = player.GetHealth();
		Assert.True(hurt < full && hurt > full - 30f);	// the player's soft armour takes part of the blow
		Assert.False(player.IsDead());
	}
}
