using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Player jobs (health and death, reload, the sniper scope, ability card weapons) through the player of a
/// mission entered on the in-process server and played in a level the test makes, and the profile screen's
/// 3D character.
/// </summary>
public class PlayerStateTests : EngineReset, IDisposable
{
	MenuFixture.Server server;

	public void Dispose()
	{
		if (server != null)
		{
			server.Dispose();
		}
	}

	static void RunUntil(Func<bool> done)
	{
		MenuFixture.RunUntil(done);
	}

	static IEnumerator<object> Run(System.Collections.IEnumerator routine, Action done)
	{
		yield return routine;
		done();
	}

	static void Await(System.Collections.IEnumerator routine)
	{
		bool done = false;
		ProfileManager.Instance.StartCoroutine(Run(routine, () => done = true));
		RunUntil(() => done);
	}

	static void Send(Action<ServerDataManager.ServerResponseDel> request)
	{
		Assert.False(MenuFixture.Server.Send(request));
	}

	// What the asset bundles would hold: the body rig (animator, mesh, root, head and left foot)
	// under both rig paths, and a mesh for each part that a new profile's body wears.
	static void Assets()
	{
		PlayerTests.BodyRig(PlayerTests.MaleRig, PlayerTests.FemaleRig);
		foreach (string part in new string[] { "Characters/Male/Head1", "Characters/Male/Torso1", "Characters/Male/Legs1" })
		{
			GameObject mesh = new GameObject(part.Substring(part.LastIndexOf('/') + 1));
			mesh.AddComponent<MeshRenderer>();
			Asset(part, mesh);
		}
	}

	static void Asset(string path, GameObject prefab)
	{
		typeof(AssetRef).GetProperty("Asset").SetValue(AssetManager.LoadAsset(path), prefab);
	}

	// A profile logged in to the in-process server with its cards checked, the weapon cards read
	// and the player's body loaded, as boot does, and its weapon's parts as the asset bundles hold them.
	ProfileManager LogIn()
	{
		server = new MenuFixture.Server();
		Assets();
		PlayerTests.WeaponParts();
		WeaponDatabase.LoadData();
		RunUntil(() => WeaponDatabase.GetWeaponByID(1103) != null);
		Await(MonoSingletonAuto<PlayerManager>.Instance.LoadPlayer_Async(CraftCharacterContext.Player));
		return ProfileManager.Instance;
	}

	// Enters the first mission through the server and runs the level flow. When the level scene
	// loads, the test makes what it holds: the HUD, the main camera, the level root with its
	// controllers, one cover point (action scene, death camera trigger) and the main player prefab
	// (a sniper's prefab forces the rifle and holds the scope camera). A tap on the mission
	// reminder starts play. The menu's last step before the level (the cards chosen) comes in
	// between.
	static Player Play(bool sniper = false, Action chooseCards = null)
	{
		bool? error = null;
		MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
		missions.EnumerateAvailableMissions(e => error = e);
		RunUntil(() => error.HasValue);
		MissionData mission = missions.Mission(0);
		MissionManager.ActiveUIMissionData = mission;
		error = null;
		missions.RequestEnterMission(mission.UID(), mission.SelectedStage(), e => missions.RequestProceedMission(mission.UID(), mission.SelectedStage(), false, 0, f => error = e || f));
		RunUntil(() => error.HasValue);
		Assert.False(error.Value);

		MissionLevelFlowTests.MakeGameScenes();
		new GameObject("HUD_DebugOptions").AddComponent<HUD_DebugOptions>();
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		if (chooseCards != null)
		{
			chooseCards();
		}
		MonoSingleton<GameFlowController>.Instance.StartCoroutine(GameFlow.RunLevel(false));
		RunUntil(() => Application.loadedLevelName != null && Application.loadedLevelName.StartsWith("Level_"));

		GameObject level = new GameObject(Application.loadedLevelName);
		new GameObject("AIBrainManager").AddComponent<AIBrainManager>().transform.parent = level.transform;
		new GameObject("AIAlertManager").AddComponent<AIAlertManager>().transform.parent = level.transform;
		CharacterGameplayTests.WeaponResources(new GameObject("Bullet", typeof(PoolObject), typeof(Projectile)));
		CoverPoint cover = new GameObject("CoverPoint0").AddComponent<CoverPoint>();
		cover.transform.parent = level.transform;
		cover.actionTrigger = new CoverPoint.ActionTrigger();
		cover.actionScene = new GameObject("ActionScene0");
		cover.actionScene.transform.parent = cover.transform;
		cover.actionScene.AddComponent<ActionSceneCounter>().numCompletionsRequired = 1;
		GameObject main = new GameObject("MainPlayer");
		main.transform.parent = level.transform;
		main.AddComponent<Health>();
		Player player = main.AddComponent<Player>();
		if (sniper)
		{
			player.weaponForcedID = (WeaponDatabase.WeaponID)1101;
			GameObject scope = new GameObject("ScopeCamera");
			scope.transform.parent = main.transform;
			Camera lens = scope.AddComponent<Camera>();
			lens.enabled = false;
			ScopeCamera scopeCamera = scope.AddComponent<ScopeCamera>();
			scopeCamera.camera = lens;
			scopeCamera.zoomFieldOfView = 20f;
			scopeCamera.zoomTime = 0.2f;
			scopeCamera.autoExitTime = 1f;
		}
		level.AddComponent<ActionController>();
		level.AddComponent<LevelController>();
		RunUntil(() => HUDManager.isShowing("HUD_TextPrompt_MissionReminder"));
		Input.PressMouseButton(0);
		RunUntil(() => LevelController.IsLevelPlaying());
		Input.ReleaseMouseButton(0);
		return player;
	}

	static int Mode(Player player)
	{
		return player.logicController.GetLogicMode();
	}

	// The animator controller's way into cover: its START state, then the cover idle.
	static void TakeCover(Player player)
	{
		Animator anim = player.GetComponentInChildren<Animator>();
		anim.Play(Player.START);
		MenuFixture.Frames(2);
		anim.Play(Player.Idle);
		RunUntil(() => Mode(player) == (int)Player.PlayerMode.Idle);
	}

	// A touch held on the screen (left of the skill card): the player stands out of cover and aims.
	static void Aim(Player player, Player.PlayerMode aiming = Player.PlayerMode.Aiming)
	{
		Input.SetMousePosition(new Vector3(Screen.width / 4, Screen.height / 2, 0f));
		Input.PressMouseButton(0);
		RunUntil(() => Mode(player) == (int)aiming);
	}

	// An enemy's bullet as its projectile resolves it: the engine's raycast onto the player's
	// colliders (layer 8) and "Hit" sent to the collider met.
	static HitInfo Shoot(Player player, float damage)
	{
		DamageHandler attack = new DamageHandler();
		attack.ParseAttacker("BASE=" + damage, null);
		HitInfo hitInfo = new HitInfo { attackDamageHandler = attack };
		Assert.True(CharacterCombatTests.Shoot(player.GetHeadPos() + new Vector3(0f, 0f, 10f), Vector3.back, hitInfo, 8));
		return hitInfo;
	}

	[Fact]
	public void ShotsOutOfCoverBringTheHealthDownAndAtZeroThePlayerDiesAndTheLevelIsLost()
	{
		ProfileManager pm = LogIn();
		Player player = Play();
		TakeCover(player);
		float full = player.GetHealth();
		Assert.Equal(pm.Health(), full, 0.01f);
		Assert.True(Shoot(player, 30f).ignoreHit);
		Assert.Equal(full, player.GetHealth());

		Aim(player);
		Assert.False(Shoot(player, 30f).ignoreHit);
		float hurt = player.GetHealth();
		Assert.True(hurt < full);
		while (!player.IsDead())
		{
			Shoot(player, 30f);
		}
		MenuFixture.Frames(2);
		Assert.Equal((int)Player.PlayerMode.Dead, Mode(player));
		Assert.Equal(LevelController.LevelExitReason.missionFail_squadDead, MonoSingletonAuto<MissionManager>.Instance.ExitReason);
		Assert.False(LevelController.IsLevelPlaying());
	}

	[Fact]
	public void HeldFireEmptiesThePlayersClipAndTheReloadRefillsItOverTheWeaponsReloadTime()
	{
		LogIn();
		Player player = Play();
		TakeCover(player);
		WeaponProjectile weapon = player.scriptWeapon[0];
		int clip = weapon.GetClipCapacity(false, true);
		Assert.True(clip > 0);
		Assert.Equal(clip, weapon.GetCurrentClipAmmo());

		Aim(player);
		RunUntil(() => weapon.GetCurrentClipAmmo() == 0);
		Input.ReleaseMouseButton(0);
		RunUntil(() => Mode(player) == (int)Player.PlayerMode.ReloadingWeapon);
		float start = Time.time;
		MenuFixture.Frames(1);
		Assert.True(weapon.GetCurrentClipAmmo() < clip);
		RunUntil(() => Mode(player) == (int)Player.PlayerMode.Idle);
		Assert.Equal(clip, weapon.GetCurrentClipAmmo());
		Assert.InRange(Time.time - start, weapon.GetReloadTime(), weapon.GetReloadTime() + 0.25f);
	}

	[Fact]
	public void ASniperZoomsItsScopeFiresFromItAndLeavesItByItselfOnceUntouchedForItsAutoExitTime()
	{
		LogIn();
		Player player = Play(true);
		TakeCover(player);
		WeaponProjectile weapon = player.scriptWeapon[0];
		ScopeCamera scope = player.GetComponentInChildren<ScopeCamera>();
		int clip = weapon.GetCurrentClipAmmo();

		Aim(player, Player.PlayerMode.AimingSniper);
		Assert.True(scope.camera.enabled);
		Assert.False(scope.IsReadyToFire());
		Assert.Equal(clip, weapon.GetCurrentClipAmmo());
		RunUntil(() => scope.IsReadyToFire());
		Assert.Equal(20f, scope.camera.fieldOfView, 3);
		RunUntil(() => weapon.GetCurrentClipAmmo() < clip);
		Input.ReleaseMouseButton(0);

		// untouched for its auto exit time, the scope zooms out and the player goes back to cover
		float released = Time.time;
		RunUntil(() => !scope.IsReadyToFire());
		Assert.InRange(Time.time - released, 1f, 1.1f);
		RunUntil(() => Mode(player) == (int)Player.PlayerMode.Idle);
		Assert.False(scope.InZoom());
		Assert.False(scope.camera.enabled);
	}

	[Fact]
	public void AnAbilityCardsWeaponIsTakenByATapOnItsSkillCardFiresWithItsOwnDamageUntilUsedUpAndTheProfilesWeaponComesBack()
	{
		ProfileManager pm = LogIn();
		Send(d => pm.DebugRequestAddReward("abilityShotgun_1", d));
		// the stage played deals the card (the job cards screen's hand) and going on registers it
		// the skill card slot as HUDManager_Crime makes it from its prefab, hidden until the level
		// shows it: a touch area that the HUD camera sees
		GameObject slot = new GameObject("HUD_Card0");
		slot.SetActive(false);
		Mesh quad = new Mesh();
		quad.vertices = new Vector3[] { new Vector3(-1, -1, 10), new Vector3(1, 1, 10) };
		slot.AddComponent<MeshFilter>().mesh = quad;
		slot.AddComponent<MeshRenderer>();
		slot.AddComponent<HUD_ElementBase>();
		slot.AddComponent<HUD_PressHandlingSimple>().pressExtentsObject = slot;
		slot.AddComponent<HUD_SkillActive>().timelineHandler = slot.AddComponent<ZALVATIA.TimelineController>();
		new GameObject("3DHUDCamera").AddComponent<Camera>();
		Player player = Play(false, delegate
		{
			HUDManager.AddHUDElement(slot);
			slot.GetComponent<HUD_SkillActive>().Initialise(0);
			MonoSingletonAuto<MetaAbilityManager>.Instance.RegisterCards(pm.RandomAbilities, null, null);
		});
		Assert.Equal(new[] { "abilityShotgun_1" }, MonoSingletonAuto<MetaAbilityManager>.Instance.EquippedAbilityFriendlyIDs());
		// the card's weapon: its record, and its prefab as the asset bundles hold it (a weapon with the tip that its
		// shots leave from)
		int shotgunID = CardDefinitionManager.Instance.CardDefinitionFromFriendlyID<AbilityCardDefinition>("abilityShotgun_1").awardExIDs[0];
		WeaponDatabase.WeaponDBItem record = WeaponDatabase.GetWeaponByID(shotgunID);
		GameObject bundle = new GameObject("Bundle");
		bundle.SetActive(false);
		GameObject prefab = MenuFixture.Add(bundle, "AbilityShotgun");
		prefab.AddComponent<WeaponProjectile>().weaponTipLocator = MenuFixture.Add(prefab, "locator_WeaponTip").transform;
		Asset(record.prefabPath, prefab);
		TakeCover(player);
		HUD_3DSkillButton skills = HUD_3DSkillButton.Instance;
		Assert.Equal(record.clipCapacity, skills.GetSkillCount(shotgunID));

		Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0f));
		Input.PressMouseButton(0);
		MenuFixture.Frames(1);
		Input.ReleaseMouseButton(0);
		MenuFixture.Frames(2);
		WeaponProjectile shotgun = player.scriptWeapon[0];
		Assert.Equal(shotgunID, shotgun.WeaponDBInstance.externalID);
		Assert.Equal(record.clipCapacity, shotgun.GetCurrentClipAmmo());
		// an enemy where the aiming touch points
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 4, Screen.height / 2, 0f));
		Health enemy = PlayerControlTests.Enemy("Grunt", ray.GetPoint(10f) - Vector3.up).healthComponent;
		enemy.SetFullHealth(1000f, 1000f);

		// each pellet deals the record's damage shared among its pellets, with the profile's attack added
		Aim(player);
		RunUntil(() => skills.GetSkillCount(shotgunID) < 0);
		float pellet = (int)(record.bulletAttack / record.blastCount) + pm.AttributeAttackRemapValue();
		Assert.Equal(pellet, shotgun.attackDamageHandler.GetResolvedDamage());
		Assert.True(enemy.health < 1000f);
		Assert.Equal(0f, (1000f - enemy.health) % pellet);
		Input.ReleaseMouseButton(0);
		MenuFixture.Frames(2);
		Assert.Equal(pm.PlayerWeaponID(), player.scriptWeapon[0].WeaponDBInstance.externalID);
		Assert.True(player.scriptWeapon[0].gameObject.activeSelf);
		Assert.False(shotgun.gameObject.activeSelf);
	}

	[Fact]
	public void TheProfileScreenShowsTheProfilesBodyOnItsRigWearingItsWardrobeParts()
	{
		server = new MenuFixture.Server();
		Assets();
		MenuFixture.Start("Common:MenuScene_Overlays", "Profile:MenuScene_Profile");
		MenuFixture.Overlays();
		MenuFixture.Build(MenuFixture.Root("MenuScene_Profile"), "3DScene", "TextBlock: Name", "TextBlock: Rank", "Image: League", "TextBlock: AbilityCards", "TextBlock: AccessCards",
			"TextBlock: PropertyCards", "TextBlock: AttributePoints", "TextBlock: VIPTokens", "TextBlock: Trophies", "TextBlock: HaloPersonal",
			"TextBlock: JigsawPistol", "TextBlock: JigsawRifle", "TextBlock: JigsawShotgun", "TextBlock: JigsawAutomatic",
			"TextBlock: WeaponPistol", "TextBlock: WeaponRifle", "TextBlock: WeaponShotgun", "TextBlock: WeaponAutomatic",
			"Panel: Cartel/TextBlock: CartelName", "Panel: Cartel/TextBlock: CartelRank", "Panel: Cartel/Image: CartelIcon", "Panel: Cartel/Image: CartelLeague", "Panel: Cartel/TextBlock: HaloCartel",
			"Button: CartelAction", "Link: Attributes/Button: Attributes", "Link: Attributes/Notification", "Link: CardCollection/Button: CardCollection", "Link: CardCollection/Notification",
			"Link: Income/Button: Income", "Link: Income/Notification", "Border: Leaderboards_iOS", "Border: Achievements_Android", "Border: Leaderboards_Android",
			"Border: Achievements_Amazon", "Border: Leaderboards_Amazon", "Button: Leaderboards_iOS", "Button: Achievements_Android", "Button: Leaderboards_Android",
			"Button: Achievements_Amazon", "Button: Leaderboards_Amazon");
		// the menu's UI prefab of the 3D character
		GameObject prefab = new GameObject("UIPlayer");
		prefab.SetActive(false);
		prefab.AddComponent<UIPlayer>();
		new GameObject("MenuControllerAssets").AddComponent<MenuControllerAssets>().uiPrefabs = new UIPrefabContainer { prefabUIPlayer = prefab };
		// boot loads the rigs of the profile screen's characters
		Await(MonoSingletonAuto<PlayerManager>.Instance.LoadCraftCharacterBase_Async(CraftCharacterContext.Profile));
		MenuFixture.LoadGroup("Profile");

		MenuController.TransitionToMode(MenuController.MenuModes.profile);
		MenuFixture.Frames(10);
		GameObject male = MonoSingletonAuto<PlayerManager>.Instance.UIPlayerRoot(CraftCharacterContext.Profile, "Male");
		Assert.Same(GameObject.Find("3DScene").transform, male.transform.parent);
		Assert.NotNull(male.GetComponentInChildren<IKProxy>());
		foreach (string part in new string[] { "Head1", "Torso1", "Legs1" })
		{
			Transform worn = male.transform.Find("Z - " + part + "(Clone)");
			Assert.NotNull(worn);
			Assert.True(worn.GetComponent<MeshRenderer>().enabled);
		}
	}
}
