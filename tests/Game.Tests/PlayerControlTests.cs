using System;
using UnityEngine;
using Xunit;

/// <summary>Player control jobs (aim and shoot, frenzy and autoplay, cover) and the enemy's fire and cover
/// actions, with the player rig loaded as PlayerTests loads it, in a level the test makes.</summary>
public class PlayerControlTests : EngineReset, IDisposable
{
	MenuFixture.Server server;

	public void Dispose()
	{
		if (server != null)
		{
			server.Dispose();
		}
	}

	static System.Collections.Generic.IEnumerator<object> Run(System.Collections.IEnumerator routine, Action done)
	{
		yield return routine;
		done();
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerLoop.RunFrame(0.05f);
		}
	}

	// Logs in, enters a mission, loads the player's body rig, its weapon's parts and the weapon and enemy data as Boot
	// does, then makes the level: the HUD with its skill button, the main camera behind the cover, the bullet of the
	// projectile set, the level root with the AI managers (alerts raised from the alerter prefab) and the cover points
	// (each with a positioner and an action scene with one element), and the main player.
	Player Level(int coverPoints)
	{
		server = new MenuFixture.Server();
		// a level is played in a mission entered through the server
		MissionManager missions = MonoSingletonAuto<MissionManager>.Instance;
		Assert.False(MenuFixture.Server.Send(missions.EnumerateAvailableMissions));
		MissionData mission = missions.Mission(0);
		Assert.False(MenuFixture.Server.Send(mission.EnumerateStages));
		Assert.False(MenuFixture.Server.Send(d => missions.RequestEnterMission(mission.UID(), mission.SelectedStage(), d)));
		Assert.False(MenuFixture.Server.Send(d => missions.RequestProceedMission(mission.UID(), mission.SelectedStage(), false, 0, d)));
		PlayerTests.BodyRig(PlayerTests.MaleRig, PlayerTests.FemaleRig);
		PlayerTests.WeaponParts();
		WeaponDatabase.LoadData();
		EnemyManager.Instance.LoadData();
		MenuFixture.RunUntil(() => WeaponDatabase.GetWeaponByID(1103) != null && EnemyManager.Instance.EnemyDeck("grunt") != null);
		bool loaded = false;
		ProfileManager.Instance.StartCoroutine(Run(MonoSingletonAuto<PlayerManager>.Instance.LoadPlayer_Async(CraftCharacterContext.Player), () => loaded = true));
		MenuFixture.RunUntil(() => loaded);

		HUDManager hud = new GameObject("HUDManager").AddComponent<HUDManager>();
		new GameObject("HUD_SkillButton", typeof(HUD_3DSkillButton)).transform.parent = hud.transform;
		new GameObject("HUD_DebugOptions").AddComponent<HUD_DebugOptions>();
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 1f, -2f);
		GameObject bullet = new GameObject("Bullet", typeof(PoolObject), typeof(Projectile));
		CharacterGameplayTests.WeaponResources(bullet).enemyProjectiles.normalProjectile = bullet;

		GameObject level = new GameObject("Level");
		MenuFixture.Add(level, "AIBrainManager").AddComponent<AIBrainManager>();
		GameObject alerter = new GameObject("Alerter");
		alerter.SetActive(false);
		alerter.AddComponent<PoolObject>();
		alerter.AddComponent<AIAlerter>();
		MenuFixture.Add(level, "AIAlertManager").AddComponent<AIAlertManager>().alerterPrefab = alerter;
		for (int i = 0; i < coverPoints; i++)
		{
			CoverPoint cover = MenuFixture.Add<CoverPoint>(level, "CoverPoint" + i);
			MenuFixture.Add<CoverPointPositioner>(cover.gameObject, "Positioner").coverAnimType = 0;
			cover.actionScene = MenuFixture.Add(cover.gameObject, "ActionScene" + i);
			cover.actionScene.AddComponent<ActionSceneCounter>().numCompletionsRequired = 1;
			MenuFixture.Add<ActionElement>(cover.actionScene, "EnemySpawn");
			cover.actionScene.SetActive(i == 0);
			cover.transform.position = new Vector3(0f, 0f, 5f * i);
		}
		level.AddComponent<ActionController>();
		level.AddComponent<LevelController>();
		return new GameObject("MainPlayer", typeof(Health)).AddComponent<Player>();
	}

	// The level starts and the player walks into its first cover.
	static void StartInCover(Player player)
	{
		Frames(1);
		LevelController.AwakeLevel();
		Frames(2);
		EnterCover(player);
		// the level has loaded and plays
		LevelController.EnableChildren(true);
		LevelController.SetMode(LevelController.Mode.playing);
	}

	// The cover enter animations play out as the animator controller would play them; the player waits in cover.
	static void EnterCover(Player player)
	{
		Assert.Equal((int)Player.PlayerMode.LevelEnterCover, player.logicController.GetLogicMode());
		player.anim.Play(Player.START);
		Frames(1);
		player.anim.Play(Player.Idle);
		Frames(2);
		Assert.Equal((int)Player.PlayerMode.Idle, player.logicController.GetLogicMode());
	}

	// An enemy as a level holds one: health and a body collider (layer 9) with its damage receiver.
	internal static EnemyBaseController Enemy(string name, Vector3 position)
	{
		GameObject go = new GameObject(name, typeof(Animator));
		go.transform.position = position;
		Health health = go.AddComponent<Health>();
		health.SetFullHealth(100f, 100f);
		GameObject body = MenuFixture.Add(go, "Body");
		body.transform.localPosition = new Vector3(0f, 1f, 0f);
		body.layer = 9;
		body.AddComponent<BoxCollider>();
		body.AddComponent<DamageHandlerCarrier>().damageHandler = new DamageHandler { damageString = "BASE%100" };
		body.AddComponent<CharacterBoneCollider>();
		MenuFixture.Add(go, "Head").transform.localPosition = new Vector3(0f, 1.4f, 0f);
		EnemyBaseController enemy = go.AddComponent<EnemyBaseController>();
		enemy.healthComponent = health;
		enemy.anim = go.GetComponent<Animator>();
		return enemy;
	}

	// An enemy set up from its card by its spawn once the scene plays, with the brain's actions, walking the spawn's
	// position points, and its weapon.
	static EnemyBaseController Spawned(string aiActions, params Vector3[] points)
	{
		EnemyBaseController enemy = Enemy("Grunt", points[0]);
		EnemyBrainSpawn spawn = new GameObject("Spawn").AddComponent<EnemyBrainSpawn>();
		spawn.spawnTime = 1000f;
		spawn.useAIBrain = true;
		spawn.aiActions = aiActions;
		foreach (Vector3 point in points)
		{
			spawn.positionPoints.Add(new GameObject("Point").transform);
			spawn.positionPoints[spawn.positionPoints.Count - 1].position = point;
		}
		// the grunt of the shipped enemy profile (mission02, as the grunt deck)
		EnemyManager.Instance.SetupEnemy(enemy.gameObject, spawn, new EnemyCard(MonoSingletonAuto<MissionManager>.Instance.Mission("mission02").enemyProfile[0]));
		return enemy;
	}

	// The player stands out of cover and fires at nothing; the shots alert the enemies.
	static void FireAtNothing()
	{
		Input.SetMousePosition(new Vector3(10f, Screen.height / 2, 0f));
		Input.PressMouseButton(0);
		Frames(5);
	}

	[Fact]
	public void ATouchOnTheEnemyAimsAndFiresAtItAndTheEnemyOutOfLineIsMissed()
	{
		Player player = Level(1);
		EnemyBaseController inLine = Enemy("Grunt", new Vector3(0f, 0f, 10f));
		EnemyBaseController outOfLine = Enemy("Grunt 2", new Vector3(6f, 0f, 10f));
		StartInCover(player);
		Frames(10);
		int clip = player.scriptWeapon[0].GetCurrentClipAmmo();

		Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0f));
		Input.PressMouseButton(0);
		Frames(3);
		Assert.Equal((int)Player.PlayerMode.Aiming, player.logicController.GetLogicMode());
		Frames(10);
		Input.ReleaseMouseButton(0);
		Frames(10);

		Assert.True(player.scriptWeapon[0].GetCurrentClipAmmo() < clip);
		Assert.True(inLine.GetHealth() < 100f);
		Assert.Equal(100f, outOfLine.GetHealth());
	}

	[Fact]
	public void ATouchOnTheFrenzyButtonLetsThePlayerFireOnItsOwnAtTheEnemyAndATouchElsewhereTakesControlBack()
	{
		Player player = Level(1);
		EnemyBaseController enemy = Enemy("Grunt", new Vector3(3f, 0f, 10f));
		// the frenzy button of the skill button, seen by the HUD camera
		Camera hudCamera = new GameObject("3DHUDCamera", typeof(Camera)).GetComponent<Camera>();
		hudCamera.transform.position = new Vector3(0f, 50f, 0f);
		HUD_PressHandlingSimple button = MenuFixture.Add<HUD_PressHandlingSimple>(GameObject.Find("HUD_SkillButton"), "FrenzyButton");
		button.pressExtentsObject = MenuFixture.Add<MeshFilter>(button.gameObject, "Extents").gameObject;
		button.pressExtentsObject.AddComponent<MeshRenderer>();
		button.pressExtentsObject.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) } };
		button.transform.position = new Vector3(2f, 49f, 5f);
		StartInCover(player);
		Frames(10);
		int clip = player.scriptWeapon[0].GetCurrentClipAmmo();

		Input.SetMousePosition(hudCamera.WorldToScreenPoint(button.transform.position));
		Input.PressMouseButton(0);
		Frames(1);
		Input.ReleaseMouseButton(0);
		Input.SetMousePosition(Vector3.zero);
		Frames(1);
		Assert.Same(player.playerBrain_UserAutomated, player.playerBrain_Active);
		Frames(40);
		Assert.True(player.scriptWeapon[0].GetCurrentClipAmmo() < clip);
		Assert.True(enemy.GetHealth() < 100f);

		Input.PressMouseButton(0);
		Frames(1);
		Assert.Same(player.playerBrain_User, player.playerBrain_Active);
		Input.ReleaseMouseButton(0);
		Frames(1);
		Assert.Same(player.playerBrain_UserAutomated, player.playerBrain_Active);
	}

	[Fact]
	public void ThePlayerStandsOutOfCoverOnATouchDucksBackOnReleaseAndMovesToTheNextCoverWhenTheSceneCompletes()
	{
		Player player = Level(2);
		StartInCover(player);
		CoverPoint first = LevelController.Instance.transform.Find("CoverPoint0").GetComponent<CoverPoint>();
		CoverPoint second = LevelController.Instance.transform.Find("CoverPoint1").GetComponent<CoverPoint>();
		Assert.Same(first, player.currentCoverPoint);
		Assert.Equal(Vector3.zero, player.transform.position);
		Frames(10);

		Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0f));
		Input.PressMouseButton(0);
		Frames(3);
		Assert.Equal((int)Player.PlayerMode.Aiming, player.logicController.GetLogicMode());
		Assert.True(player.anim.GetBool("CoverStand"));
		Input.ReleaseMouseButton(0);
		Frames(3);
		Assert.Equal((int)Player.PlayerMode.Idle, player.logicController.GetLogicMode());
		Assert.False(player.anim.GetBool("CoverStand"));

		// the first scene's element completes
		ActionElement.OnElementComplete(first.actionScene.transform.Find("EnemySpawn").gameObject);
		Frames(1);
		Assert.Equal((int)Player.PlayerMode.SelectingNextCover, player.logicController.GetLogicMode());
		Frames(1);
		Assert.Same(second, player.currentCoverPoint);
		Assert.Same(second, MissionManager.ActiveCoverPoint);
		Assert.True(second.actionScene.activeSelf);
		Assert.False(first.actionScene.activeSelf);
		Assert.Equal(new Vector3(0f, 0f, 5f), player.transform.position);
		EnterCover(player);
	}

	[Fact]
	public void AnEnemyAlertedByThePlayersShotsFiresAtThePlayerStandingOutOfCover()
	{
		Player player = Level(1);
		StartInCover(player);
		EnemyBaseController enemy = Spawned("fire:accuracyOffset=0", new Vector3(3f, 0f, 10f));
		Frames(10);
		float full = player.GetHealth();

		FireAtNothing();
		Assert.True(enemy.anim.GetBool(AIAction_Fire.animID_Aim));
		// the enemy's animator goes into its fire state as it aims
		enemy.anim.Play(AIAction_Fire.animState_Fire);
		Frames(80);
		Assert.True(player.GetHealth() < full);
		Assert.Equal(100f, enemy.GetHealth());
	}

	[Fact]
	public void AnEnemyHoldsItsFireUntilItReachesItsCoverPointThenFiresCrouchedFromIt()
	{
		Player player = Level(1);
		StartInCover(player);
		// its way in, and the cover point it takes
		EnemyBaseController enemy = Spawned("moveto patrol:deleteAtEnd=false fire:crouchFire=1:fireStandCheck=true", new Vector3(3f, 0f, 16f), new Vector3(3f, 0f, 10f));
		Frames(10);
		int clip = enemy.weaponProjectile[0].GetCurrentClipAmmo();

		// alerted, it aims while still on its way
		FireAtNothing();
		enemy.anim.Play(AIAction_Fire.animState_Fire);
		Frames(20);
		Assert.Equal((int)AIAction_MoveTo.MovementMode.Walk, enemy.anim.GetInteger(AIAction_MoveTo.animID_MoveMode));
		Assert.Equal(clip, enemy.weaponProjectile[0].GetCurrentClipAmmo());

		// its walk brings it to the cover point
		enemy.transform.position = new Vector3(3f, 0f, 10.5f);
		Frames(20);
		Assert.Equal((int)AIAction_MoveTo.MovementMode.Idle, enemy.anim.GetInteger(AIAction_MoveTo.animID_MoveMode));
		Assert.True(enemy.anim.GetFloat(AIAction_Fire.animID_CrouchFire) > 0.9f);
		Assert.True(enemy.weaponProjectile[0].GetCurrentClipAmmo() < clip);
	}
}
