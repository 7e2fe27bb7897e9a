/*
 * Runs enemy spawns, weapons, camera moves and HUD pieces through whole engine frames in a scene
 * built by hand, then checks health, positions, camera modes and pool state. The enemy tests call
 * Level for the AI managers, load EnemyData into EnemyManager and call GruntAsset, which puts a
 * body with a layer-9 collider behind the grunt skin's asset path so a spawn has a body to copy.
 * Time moves through Run, 0.05 s a frame, and the expected health follows from the deck, the
 * BASE%50 armour and the weapon card values. Shoot stands in for a hit; Gun builds a real
 * projectile weapon that fires through its own path.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Gameplay jobs run through the level's pools, scenes, assets and camera, in a level the test makes.</summary>
public class CharacterGameplayTests : EngineReset
{
	/// <summary>
	/// Each frame advances the engine by 0.05 s, so Run(n) covers n × 0.05 s of game time: Run(4)
	/// is 0.2 s and Run(100) is 5 s, the figures the spawn, fuse and camera timings below are
	/// measured against.
	/// </summary>
	const float Frame = 0.05f;

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}
	}

	/// <summary>
	/// The tests expect a spawn from this deck to have 80 health and the brain behaviour "hit
	/// death", and expect damage on its body to be halved under the BASE%50 receive string, so 100
	/// in takes 50.
	/// </summary>
	const string EnemyData = "{\"enemyDefinitions\":[{\"friendlyID\":\"grunt\",\"skinGroup\":\"Grunt\",\"damageReceiveString\":\"BASE%50\"}],"
		+ "\"enemySkinGroups\":[{\"groupKey\":\"Grunt\",\"assetPaths\":[\"Enemies/Grunt.prefab\"]}],"
		+ "\"enemyDeckSets\":[{\"deckSetID\":\"grunt\",\"decks\":[\"enemy:grunt|H:80|FRQ:1|AI:hit death\"]}]}";

	// The enemy body that the skin group's asset bundle would hold: an animator and a body collider (layer 9).
	static GameObject GruntAsset()
	{
		GameObject body = new GameObject("Grunt");
		body.AddComponent<Animator>();
		GameObject bone = new GameObject("Body");
		bone.transform.parent = body.transform;
		bone.transform.localPosition = new Vector3(0f, 1f, 0f);
		// Layer 9 is the only layer Shoot's raycast mask (1 << 9) accepts, and the local height of
		// 1 puts the collider level with shots fired from y = 1.
		bone.layer = 9;
		bone.AddComponent<BoxCollider>();
		bone.AddComponent<CharacterBoneCollider>();
		// The AssetRef for the skin group's asset path is given this body as its Asset by
		// reflection, so a grunt spawn has a body to copy; the first test checks the enemy is a
		// copy and not this object.
		AssetRef asset = AssetManager.LoadAsset("Enemies/Grunt.prefab");
		typeof(AssetRef).GetProperty("Asset").SetValue(asset, body);
		// Kept inactive like a prefab, so the template itself runs no components and its collider
		// takes no raycasts.
		body.SetActive(false);
		return body;
	}

	static void Level()
	{
		GameObject level = new GameObject("Level");
		new GameObject("AIBrainManager").transform.parent = level.transform;
		level.transform.Find("AIBrainManager").gameObject.AddComponent<AIBrainManager>();
		GameObject alerts = new GameObject("AIAlertManager");
		alerts.transform.parent = level.transform;
		alerts.AddComponent<AIAlertManager>();
		new GameObject("HUD_DebugOptions").AddComponent<HUD_DebugOptions>();
	}

	static bool Shoot(Vector3 from, Vector3 direction, float damage)
	{
		RaycastHit hit;
		// Only colliders on layer 9 within 100 units count; on a miss it returns false and no Hit
		// is sent.
		if (!Physics.Raycast(from, direction, out hit, 100f, 1 << 9))
		{
			return false;
		}
		DamageHandler attack = new DamageHandler();
		// The damage goes in as text, so 100f becomes "BASE=100"; no weapon instance is passed.
		attack.ParseAttacker("BASE=" + damage, null);
		// DontRequireReceiver keeps a struck object with no Hit handler from raising an error.
		hit.collider.gameObject.SendMessage("Hit", new HitInfo { attackDamageHandler = attack, hitPoint = hit.point, receivingCollider = hit.collider }, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	[Fact]
	public void ASpawnPointSpawnsFromItsDeckRespawnsAfterADeathAndAnUnknownDeckNothing()
	{
		Level();
		Assert.True(EnemyManager.Instance.LoadEnemyData(EnemyData));
		GameObject asset = GruntAsset();
		GameObject spawnObject = new GameObject("Spawn");
		spawnObject.transform.position = new Vector3(0f, 0f, 10f);
		EnemyBrainSpawn spawn = spawnObject.AddComponent<EnemyBrainSpawn>();
		spawn.useAIBrain = true;
		spawn.spawnTime = 0.1f;
		spawn.respawnTime = 0.2f;
		spawn.respawnCount = 2f;
		EnemyBrainSpawn nowhere = new GameObject("Spawn 2").AddComponent<EnemyBrainSpawn>();
		nowhere.enemyDeck = "nowhere";
		// Four frames are 0.2 s, past the 0.1 s spawnTime; the spawn has no enemyDeck set and
		// still gives the grunt, while the spawn whose deck "nowhere" is not in EnemyData makes no
		// enemy.
		Run(4);

		EnemyBaseController first = spawn.enemyController;
		Assert.NotNull(first);
		Assert.NotSame(asset, first.gameObject);
		Assert.Equal(new Vector3(0f, 0f, 10f), first.transform.position);
		Assert.Equal(80f, first.GetHealth());
		Assert.Equal("hit death", first.aiBrain.behaviour);
		Assert.Null(nowhere.enemy);

		// 100 through the BASE%50 body takes 50, so 80 falls to 30; the second shot's 50 more
		// leaves it dead.
		Assert.True(Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, 100f));
		Assert.Equal(30f, first.GetHealth());
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, 100f);
		Assert.True(first.IsDead());
		// Five seconds is well past the 0.2 s respawnTime: a new controller stands at the spawn,
		// the dead one is destroyed (Unity's == null holds for a destroyed object), and
		// respawnCount has gone from 2 to 0.
		Run(100);
		Assert.NotNull(spawn.enemyController);
		Assert.True(first == null);
		Assert.Equal(0f, spawn.respawnCount);
	}

	[Fact]
	public void AHeliSpawnSeatsItsEnemyInTheHeliZoomsTheCameraOnItAndItsDeathAdvancesTheStage()
	{
		Level();
		EnemyManager.Instance.LoadEnemyData(EnemyData);
		GruntAsset();
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		HelicopterBoss heli = new GameObject("Heli").AddComponent<HelicopterBoss>();
		heli.transform.position = new Vector3(0f, 5f, 20f);
		GameObject seat = new GameObject("Seat");
		seat.transform.parent = heli.transform;
		seat.transform.localPosition = new Vector3(2f, 0f, 0f);
		EnemyHeliSpawn spawn = new GameObject("HeliSpawn").AddComponent<EnemyHeliSpawn>();
		spawn.transform.parent = seat.transform;
		spawn.transform.localPosition = Vector3.zero;
		Run(1);

		// The gunner is parented to the seat, so its world position is the heli's (0,5,20) plus
		// the seat's (2,0,0), giving (2,5,20); root motion is off so animation cannot carry it off
		// the seat.
		Transform gunner = spawn.enemy;
		Assert.Same(seat.transform, gunner.parent);
		Assert.Equal(new Vector3(2f, 5f, 20f), gunner.position);
		Assert.False(gunner.GetComponent<Animator>().applyRootMotion);
		// Half a second on, the camera has turned toward the heli at y 5, z 20, so its forward has
		// a large z and a positive y; one frame later the same gunner is still seated.
		Run(10);
		Assert.True(camera.transform.forward.z > 0.5f && camera.transform.forward.y > 0.1f);
		Run(1);
		Assert.Same(gunner, spawn.enemy);

		// Lethal damage set straight on the health component moves the heli to stage 1 within the
		// call, before any frame; three seconds later the camera faces straight ahead again.
		spawn.enemyController.healthComponent.SetDamage(1000f);
		Assert.Equal(1, heli.stage);
		Run(60);
		Assert.Equal(Vector3.forward, camera.transform.forward);
	}

	// The automatic weapon of the weapon card data files: BASE=8 speed=100 life=1 clip=30 rof=10.
	internal static WeaponDatabase.WeaponInstance AutomaticInstance()
	{
		string data = GameServer.Server.FindDataFolder();
		// Both card files come from the server's data folder, and both loads must succeed before
		// the instance is created.
		Assert.True(WeaponDatabase.LoadBaseCards(File.ReadAllText(Path.Combine(data, "HeistWeaponBaseCards.JSON"))));
		Assert.True(WeaponDatabase.LoadCraftParts(File.ReadAllText(Path.Combine(data, "HeistWeaponCraftPartCards.JSON"))));
		return WeaponDatabase.CreateWeaponInstance(1103);
	}

	// The level's weapon resources: a projectile set whose player projectile is the bullet (kept inactive, as a prefab).
	internal static ProjectileSet WeaponResources(GameObject bullet)
	{
		bullet.SetActive(false);
		ProjectileSet set = new GameObject("Set_AR").AddComponent<ProjectileSet>();
		set.playerHumanProjectiles.normalProjectile = bullet;
		// The holder lists the set's GameObject as the level's one projectile set prefab.
		new GameObject("WeaponResources").AddComponent<WeaponResourceHolder>().projectileSetPrefabs = new[] { set.gameObject };
		return set;
	}

	// A weapon as WeaponManager binds one, with the projectile set of the level's weapon resources.
	static WeaponProjectile Gun(Weapon.OwnerType owner, Vector3 position, GameObject bullet)
	{
		// The enemy slot gets the same prefab, so both the player and the enemy slots of the set
		// hold this object.
		WeaponResources(bullet).enemyProjectiles.normalProjectile = bullet;
		GameObject weaponObject = new GameObject("Weapon");
		weaponObject.transform.position = position;
		WeaponProjectile weapon = weaponObject.AddComponent<WeaponProjectile>();
		// The tip locator is the weapon's own transform, so shots leave from the position given
		// here, y = 1 in the tests, level with the grunt's body.
		weapon.weaponTipLocator = weaponObject.transform;
		weapon.doMuzzleFlash = false;
		weapon.ownerType = owner;
		weapon.BindWeaponDB(AutomaticInstance());
		weapon.RegisterWeapon(weaponObject);
		return weapon;
	}

	[Fact]
	public void AFiredProjectileFliesHitsTheEnemyInLineWithTheWeaponsDamageAndExpiresAfterItsLifetime()
	{
		Level();
		EnemyManager.Instance.LoadEnemyData(EnemyData);
		GruntAsset();
		EnemyBrainSpawn spawn = new GameObject("Spawn").AddComponent<EnemyBrainSpawn>();
		spawn.transform.position = new Vector3(0f, 0f, 20f);
		EnemyBrainSpawn aside = new GameObject("Spawn 2").AddComponent<EnemyBrainSpawn>();
		aside.transform.position = new Vector3(5f, 0f, 20f);
		WeaponProjectile gun = Gun(Weapon.OwnerType.PlayerHuman, new Vector3(0f, 1f, 0f), new GameObject("Bullet", typeof(PoolObject), typeof(Projectile)));
		// the damage handler of the weapon's own stats, as MetaWeaponManager gives a player weapon with no parts
		gun.attackDamageHandler = new DamageHandler();
		gun.attackDamageHandler.ParseAttacker(string.Empty, gun.WeaponDBInstance);
		Run(3);
		Assert.Equal(80f, spawn.enemyController.GetHealth());

		// At speed 100 the bullet covers the 20 units to the body in 0.2 s, well inside ten
		// frames; BASE=8 halved by BASE%50 takes 4, one round of the 30-round clip leaves 29, and
		// the enemy at x = 5 is off the line of fire.
		Assert.True(gun.FireMultiple(new Vector3(0f, 1f, 20f), 1));
		Run(10);
		Assert.Equal(80f - 8f * 0.5f, spawn.enemyController.GetHealth());
		Assert.Equal(80f, aside.enemyController.GetHealth());
		Assert.Equal(29, gun.GetCurrentClipAmmo());

		// Both the spawn and its enemy are moved to z = 120, beyond the 100 units a bullet covers
		// in its 1 s life, so the shot expires unspent and after 1.5 s no Projectile is left.
		spawn.transform.position = new Vector3(0f, 0f, 120f);
		spawn.enemy.position = new Vector3(0f, 0f, 120f);
		gun.FireMultiple(new Vector3(0f, 1f, 120f), 1);
		Run(30);
		Assert.Equal(80f - 8f * 0.5f, spawn.enemyController.GetHealth());
		Assert.Empty(Object.FindObjectsOfType<Projectile>());
	}

	[Fact]
	public void AThrownGrenadeExplodesAfterItsFuseAndItsSplashHurtsTheEnemiesInReachWithTheWeaponsDamage()
	{
		Level();
		EnemyManager.Instance.LoadEnemyData(EnemyData);
		GruntAsset();
		EnemyBrainSpawn near = new GameObject("Spawn").AddComponent<EnemyBrainSpawn>();
		near.transform.position = new Vector3(0f, 0f, 2f);
		EnemyBrainSpawn far = new GameObject("Spawn 2").AddComponent<EnemyBrainSpawn>();
		far.transform.position = new Vector3(0f, 0f, 12f);
		GameObject explosion = new GameObject("Explosion", typeof(SplashDamage));
		explosion.SetActive(false);
		GameObject grenade = new GameObject("Grenade", typeof(Rigidbody), typeof(PoolObject), typeof(WeaponThrown));
		WeaponThrown thrown = grenade.GetComponent<WeaponThrown>();
		thrown.hitEffectExplosion = explosion;
		thrown.splashRadius = 3f;
		// The far enemy at z = 12 is 10 units from the target point at z = 2, past even the 5-unit
		// outer radius.
		thrown.splashRadiusOuter = 5f;
		thrown.lifetime = 0.5f;
		WeaponProjectile launcher = Gun(Weapon.OwnerType.PlayerHuman, new Vector3(0f, 1f, 0f), grenade);
		launcher.attackDamageHandler = new DamageHandler();
		launcher.attackDamageHandler.ParseAttacker(string.Empty, launcher.WeaponDBInstance);
		Run(3);

		Assert.True(launcher.FireMultiple(new Vector3(0f, 0f, 2f), 1));
		// 0.25 s is still inside the 0.5 s fuse, so nothing has exploded; ten frames more (0.75 s
		// in all) pass it, the near enemy takes the full 8, and the grenade is gone.
		Run(5);
		Assert.Equal(80f, near.enemyController.GetHealth());
		Run(10);
		// the splash reaches the character itself, past its body's armour (BASE%50)
		Assert.Equal(80f - 8f, near.enemyController.GetHealth());
		Assert.Equal(80f, far.enemyController.GetHealth());
		Assert.Empty(Object.FindObjectsOfType<WeaponThrown>());
	}

	[Fact]
	public void ASplineCameraTriggerMovesTheCameraAlongItsPointsToTheEndCameraAndAShakeShakesItThenSettles()
	{
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>().fieldOfView = 60f;
		GameObject end = new GameObject("EndCamera");
		end.transform.position = new Vector3(10f, 0f, 0f);
		end.AddComponent<Camera>().fieldOfView = 40f;
		end.GetComponent<Camera>().enabled = false;
		CameraTriggerSpline trigger = new GameObject("CameraTrigger").AddComponent<CameraTriggerSpline>();
		// The main camera starts at the origin with field of view 60 and is expected to end on the
		// disabled end camera at (10,0,0) with 40 once the 1 s runningTime has passed.
		trigger.splineToCoverPointInfo = new SplineToCoverPointInfo { endCamera = end.GetComponent<Camera>(), runningTime = 1f };
		trigger.points.Add(new Vector3(0f, 0f, 0f));
		trigger.points.Add(new Vector3(5f, 0f, 5f));
		trigger.points.Add(new Vector3(14f, 0f, -4f));	// the end handle, past the end camera
		Run(1);

		trigger.MoveToCoverPoint();
		Assert.Equal(CameraManager.CameraMode.MoveToCoverPoint, CameraManager.GetCameraMode());
		// Half way, the camera has moved toward +z through the (5,0,5) point; 22 frames (1.1 s)
		// pass the 1 s running time, so it is at the cover point on the end camera's spot and
		// field of view.
		Run(10);
		Assert.True(main.transform.position.z > 1f);
		Run(12);
		Assert.Equal(CameraManager.CameraMode.AtCoverPoint, CameraManager.GetCameraMode());
		Assert.True((main.transform.position - new Vector3(10f, 0f, 0f)).magnitude < 0.01f);
		Assert.Equal(40f, main.GetComponent<Camera>().fieldOfView, 3);

		// The shake starts after arriving, so its offset is measured from the end camera's spot:
		// 0.1 s in the camera is off it, and 1.1 s later, past the 0.5 s duration, back within
		// 0.01.
		ShakeCamera shake = new GameObject("Explosion").AddComponent<ShakeCamera>();
		shake.duration = 0.5f;
		shake.magnitude = 1f;
		Run(2);
		Assert.True((main.transform.position - new Vector3(10f, 0f, 0f)).magnitude > 0.001f);
		Run(20);
		Assert.True((main.transform.position - new Vector3(10f, 0f, 0f)).magnitude < 0.01f);
	}

	[Fact]
	public void ABossWithTheBossBarBrainShowsTheRaidBossBarThatFollowsItsHealthAndHidesAtItsDeath()
	{
		Level();
		GameObject hud = new GameObject("HUD", typeof(HUDManager));
		GameObject bossBar = new GameObject("HUD_BossDamage");
		bossBar.transform.parent = hud.transform;
		HUD_HealthBarRaidBoss bar = bossBar.AddComponent<HUD_HealthBarRaidBoss>();
		// One frame lets HUDManager and the bar start before the bar is registered; it stays
		// hidden while no boss lives.
		Run(1);
		HUDManager.AddHUDElement(bossBar);
		Assert.False(bar.IsShowing);

		EnemyManager.Instance.LoadEnemyData(EnemyData);
		GameObject asset = GruntAsset();
		GameObject healthBar = new GameObject("HealthBar", typeof(MeshRenderer), typeof(EnemyHealthBar));
		healthBar.transform.parent = asset.transform;
		healthBar.GetComponent<MeshRenderer>().material = new Material((Shader)null);
		// The grunt body gets a Health whose EnemyHealthBar is this child, so each spawned copy
		// carries its own bar.
		asset.AddComponent<Health>().EnemyHealthBar = healthBar.GetComponent<EnemyHealthBar>();
		EnemyBrainSpawn spawn = new GameObject("BossSpawn").AddComponent<EnemyBrainSpawn>();
		spawn.transform.position = new Vector3(0f, 0f, 10f);
		spawn.isBoss = true;
		spawn.useAIBrain = true;
		spawn.aiActions = "hit death bosshealthbar";
		Run(6);

		Assert.True(bar.IsShowing);
		Assert.Equal(80f, HUD_HealthBarRaidBoss.MaxHealth());
		// 40 through BASE%50 takes 20, so 80 falls to 60 and the bar reads 60 / 80 = 0.75; 200
		// more takes 100, past the 60 left, and the bar hides at the death.
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, 40f);
		Assert.Equal(60f, HUD_HealthBarRaidBoss.Health());
		Assert.Equal(0.75f, bar.NormalisedValue);
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, 200f);
		Assert.False(bar.IsShowing);
	}

	[Fact]
	public void AnEnemyTargetReticleStaysWhileItsEnemyLivesAndGoesBackToItsPoolAtItsDeath()
	{
		Level();
		EnemyManager.Instance.LoadEnemyData(EnemyData);
		GruntAsset();
		EnemyBrainSpawn spawn = new GameObject("Spawn").AddComponent<EnemyBrainSpawn>();
		spawn.transform.position = new Vector3(0f, 0f, 10f);
		GameObject reticlePrefab = new GameObject("EnemyTarget", typeof(PoolObject), typeof(HUD_3DEnemyTarget));
		reticlePrefab.SetActive(false);
		Run(4);
		// The reticle is taken from the scene's object pools, and the test expects it back there,
		// available, once its enemy dies.
		GameObject reticle = SceneManager.ObjectPools.Instantiate(reticlePrefab, Vector3.zero, Quaternion.identity);
		reticle.GetComponent<HUD_3DEnemyTarget>().ownerEnemy = spawn.enemy.gameObject;
		Run(5);
		Assert.True(reticle.activeSelf);
		// The live enemy's TargetMarker is the one Enemy-type marker registered.
		Assert.Same(spawn.enemyController.GetComponent<TargetMarker>(), TargetMarkerManager.GetTargetMarkerList(TargetMarker.TargetType.Enemy).Single());

		// 500 through BASE%50 takes 250, far past 80: the marker turns Inactive within the call,
		// while the reticle needs one more frame to go inactive and return to its pool.
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, 500f);
		Assert.Equal(TargetMarkerManager.TargetMarkerState.Inactive, TargetMarkerManager.GetTargetMarkerState(spawn.enemyController.GetComponent<TargetMarker>()));
		Run(1);
		Assert.False(reticle.activeSelf);
		Assert.True(reticle.GetComponent<PoolObject>().IsAvailable);
	}
}
