/*
 * Runs the combat code through whole frames in levels that each test builds. Helpers make enemies
 * (health, an animator, and a layer-9 body collider carrying a receive damage string), the AI
 * managers, brains and bullet hits. Shoot resolves a shot by raycast and a "Hit" message to the
 * collider it meets. Tests run a frame after building objects and before shooting or checking
 * them, then assert the health, kills, alerts, deck pulls, reloads, target markers, splash damage
 * and scope zoom that follow.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Gameplay jobs of characters, AI, weapons and damage, in a level the test makes.</summary>
public class CharacterCombatTests : EngineReset
{
	/// <summary>
	/// Seconds per simulated frame, so 20 frames make one second of game time and Run(40) is 2 s.
	/// </summary>
	const float Frame = 0.05f;

	/// <summary>
	/// Advances the engine by whole frames of Frame seconds each; zero or a negative count runs
	/// nothing.
	/// </summary>
	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}
	}

	// An enemy as a level holds one: health, and a body collider (layer 9) with its damage receiver.
	static EnemyBaseController Enemy(string name, Vector3 position, float hp, string receive)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		Animator animator = go.AddComponent<Animator>();
		Health health = go.AddComponent<Health>();
		health.SetFullHealth(hp, hp);
		// The body sits 1 unit above the root, so shots fired from y = 1 along +z meet it; layer 9
		// is the layer Shoot's mask uses by default.
		GameObject body = new GameObject("Body");
		body.transform.parent = go.transform;
		body.transform.localPosition = new Vector3(0f, 1f, 0f);
		body.layer = 9;
		body.AddComponent<BoxCollider>();
		// The receive string scales incoming damage: the tests use "BASE%50" to halve it, and an
		// empty string leaves damage as dealt.
		body.AddComponent<DamageHandlerCarrier>().damageHandler = new DamageHandler { damageString = receive };
		body.AddComponent<CharacterBoneCollider>();
		EnemyBaseController enemy = go.AddComponent<EnemyBaseController>();
		enemy.healthComponent = health;
		enemy.anim = animator;
		return enemy;
	}

	// The level's AI managers (the brain registry and presets, and the alerts), under the level root.
	static AIBrainManager BrainManager(params string[] animControllers)
	{
		GameObject level = new GameObject("Level");
		GameObject go = new GameObject("AIBrainManager");
		go.transform.parent = level.transform;
		GameObject alerts = new GameObject("AIAlertManager");
		alerts.transform.parent = level.transform;
		alerts.AddComponent<AIAlertManager>();
		AIBrainManager manager = go.AddComponent<AIBrainManager>();
		foreach (string controllerName in animControllers)
		{
			// Each name becomes an animator controller that brain presets are matched against; the
			// preset test passes three and the others pass none.
			manager.aiAnimControllersList.Add(new RuntimeAnimatorController { name = controllerName });
		}
		return manager;
	}

	/// <summary>
	/// The behaviour is a space-separated list of actions, some with colon options, as in "moveto
	/// patrol:deleteAtEnd=false".
	/// </summary>
	static AIBrain Brain(EnemyBaseController enemy, string behaviour)
	{
		AIBrain brain = enemy.gameObject.AddComponent<AIBrain>();
		brain.behaviour = behaviour;
		enemy.aiBrain = brain;
		return brain;
	}

	// A bullet as a weapon's projectile makes its hit: the weapon's attack damage handler with it.
	static HitInfo Bullet(float damage)
	{
		DamageHandler attack = new DamageHandler();
		// The tests pass whole numbers, so 30 gives the string "BASE=30".
		attack.ParseAttacker("BASE=" + damage, null);
		return new HitInfo { attackDamageHandler = attack };
	}

	// A shot as a projectile resolves it: the engine's raycast along the shot, and "Hit" sent to the
	// nearest collider that it meets on the layer (the enemies' unless another is given).
	internal static bool Shoot(Vector3 from, Vector3 direction, HitInfo hitInfo, int layer = 9)
	{
		RaycastHit hit;
		// Only colliders on the given layer within 100 units count, since the mask 1 << layer has
		// just that bit set; a miss leaves hitInfo untouched.
		if (!Physics.Raycast(from, direction, out hit, 100f, 1 << layer))
		{
			return false;
		}
		hitInfo.hitPoint = hit.point;
		hitInfo.receivingCollider = hit.collider;
		// With DontRequireReceiver, a collider with no Hit handler is passed over without an error
		// being logged.
		hit.collider.gameObject.SendMessage("Hit", hitInfo, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	[Fact]
	public void AShotHitsTheEnemyInLineThroughBothDamageHandlersAndItsConditions()
	{
		EnemyBaseController inLine = Enemy("Grunt A", new Vector3(0f, 0f, 10f), 100f, "BASE%50");
		// Grunt B stands 4 units to the side of a shot along x = 0, so it keeps full health
		// throughout.
		EnemyBaseController outOfLine = Enemy("Grunt B", new Vector3(4f, 0f, 10f), 100f, "BASE%50");
		Run(1);
		DamageHandler attack = new DamageHandler();
		attack.ParseAttacker("BASE=40", null);
		// The condition adds 20 to the base; the shots below show it off after UpdateConditions(1)
		// and on after UpdateConditions(3).
		attack.AddCondition(DamageHandler.ConditionType.None, DamageHandler.ConditionComparison.Modulus, 3f, "BASE#+20", 0);
		attack.ParseConditionStrings();

		attack.UpdateConditions(1);
		Assert.True(Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, new HitInfo { attackDamageHandler = attack }));
		// The 40 base is halved by the receiver's BASE%50, giving 20 damage: 100 − 20 = 80.
		Assert.Equal(80f, inLine.GetHealth());
		Assert.Equal(100f, outOfLine.GetHealth());

		attack.UpdateConditions(3);
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, new HitInfo { attackDamageHandler = attack });
		// With the condition on, (40 + 20) × 50% = 30 damage, so 80 − 30 = 50.
		Assert.Equal(50f, inLine.GetHealth());

		// From x = −4 the ray passes no body, because Grunt B is at x = +4, so Shoot returns
		// false.
		Assert.False(Shoot(new Vector3(-4f, 1f, 0f), Vector3.forward, new HitInfo { attackDamageHandler = attack }));

		HitInfo wounding = new HitInfo { attackDamageHandler = attack };
		// Each shot deals 30: 50 → 20 leaves the enemy alive, then 20 → −10 kills it, and only the
		// hit that crosses zero is flagged hitKill.
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, wounding);
		HitInfo killing = new HitInfo { attackDamageHandler = attack };
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, killing);
		Assert.False(wounding.hitKill);
		Assert.True(killing.hitKill);
		Assert.True(inLine.IsDead());
		HitInfo late = new HitInfo { attackDamageHandler = attack };
		// A hit on an enemy that is already dead is marked ignoreHit.
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, late);
		Assert.True(late.ignoreHit);
	}

	[Fact]
	public void DamageStringsResolveSetsAddsAndPercentagesAndSkipBadTerms()
	{
		DamageHandler attack = new DamageHandler();
		// The weapon data supplies the values the keys refer to: base 30 from bulletAttack, clip
		// 10 and reload 2. "BASE=oops" carries no number and is skipped, so the base stays 30.
		attack.ParseAttacker("BASE#+5 clip%150 BASE=oops explosive_ON", new WeaponDatabase.WeaponDBItem { bulletAttack = 30f, clipCapacity = 10, reloadTime = 2f });

		Assert.Equal(30f, attack.GetBaseDamage());
		// 35 = 30 + 5; keys match in any case, so "CLIP" resolves to 150% of 10 = 15, and
		// "reload", with no term of its own, resolves to the data's 2.
		Assert.Equal(35f, attack.GetResolvedDamage());
		Assert.Equal(15f, attack.GetResolvedDamage("CLIP"));
		Assert.Equal(2f, attack.GetResolvedDamage("reload"));

		DamageHandler armour = new DamageHandler();
		armour.ParseReceiver("BASE#-5 armour_ON");
		HitInfo hit = new HitInfo { attackDamageHandler = attack, receiverDamageHandler = armour };
		// The receiver's BASE#-5 takes the attacker's 35 down to 30.
		Assert.Equal(30f, hit.GetHitDamage());
		// Friendly text lower-cases keys, writes adds with their sign and percentages with %, and
		// shows an _ON flag as its bare name.
		Assert.Equal(new List<string> { "base +5", "clip 150%", "explosive" }, DamageHandler.DamageStringToFriendlyString("BASE#+5 clip%150 explosive_ON"));
	}

	[Fact]
	public void AKillingHitRaisesTheDeathEventOnceAndTheDeathActionRemovesTheBrain()
	{
		BrainManager();
		EnemyBaseController enemy = Enemy("Grunt", new Vector3(0f, 0f, 10f), 50f, "BASE%100");
		AIBrain brain = Brain(enemy, "hit death");
		HelicopterBoss heli = new GameObject("Heli").AddComponent<HelicopterBoss>();
		// The stage counts death events, so its value shows how many times the event fired.
		enemy.healthComponent.onDeathEvent += heli.IncrementStage;
		Run(1);

		HitInfo first = Bullet(30f);
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, first);
		// 50 − 30 = 20 leaves the enemy alive, yet the hit still sets its alert flag.
		Assert.False(first.hitKill);
		Assert.Equal(0, heli.stage);
		Assert.True(enemy.anim.GetBool(AIBrainManager.animID_IsAlert));

		HitInfo second = Bullet(30f);
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, second);
		HitInfo third = Bullet(30f);
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, third);
		// The second hit (20 − 30) kills; the third, landing on a dead enemy, is ignored, and the
		// stage moves only once.
		Assert.True(second.hitKill);
		Assert.True(third.ignoreHit);
		Assert.Equal(1, heli.stage);

		Run(3);
		// After a few frames the death action has removed the brain, and Unity's == reports a
		// destroyed component as null.
		Assert.True(brain == null);
	}

	[Fact]
	public void DecksPullByFrequencyTakeBuffsAndSetUpTheEnemyFromItsCard()
	{
		EnemyManager manager = EnemyManager.Instance;
		// Text that is not JSON makes the load return false.
		Assert.False(manager.LoadEnemyData("not json"));
		// Deck cards are '|'-separated: the id, then H health, FRQ frequency, AI behaviour and
		// DFDK naming the buff deck; heavy's FRQ:0 keeps it out of pulls.
		Assert.True(manager.LoadEnemyData("{\"enemyDefinitions\":[{\"friendlyID\":\"Grunt\",\"weaponExternalID\":[1001,1002],\"damageReceiveString\":\"BASE%80\"}],\"enemySkinGroups\":[],"
			+ "\"enemyDeckSets\":[{\"deckSetID\":\"Street\",\"decks\":[\"enemy:grunt|H:100|DPS:10|FRQ:1|AI:melee|DFDK:thugs\",\"enemy:heavy|H:300|FRQ:0\"]}]}"));

		// Deck set ids match without regard to case, and an unknown id gives null.
		EnemyDeck deck = manager.EnemyDeck("street");
		Assert.Null(manager.EnemyDeck("nowhere"));
		for (int i = 0; i < 20; i++)
		{
			// Only grunt has a nonzero frequency, so all twenty pulls draw it.
			Assert.Equal("grunt", ((EnemyCard)deck.PullCard()).name);
		}
		// The thugs buff reaches grunt through its DFDK, so H becomes 100 + 50 = 150; the
		// definition's two weapon ids become primary and secondary.
		deck.TryApplyBuffCard(new EnemyBuffCard("deck:thugs|H:50"));
		EnemyCard grunt = (EnemyCard)deck.PullCard();
		Assert.Equal(150f, grunt.HPMin);
		Assert.Equal(1001, grunt.weaponID);
		Assert.Equal(1002, grunt.secondaryWeaponID);

		DestructionDeck props = new DestructionDeck(new[] { "window|H:50|VAL:200", "car|H:400|VAL:1500|DMG:30" });
		DestructionCard firstProp = (DestructionCard)props.PullCard();
		DestructionCard secondProp = (DestructionCard)props.PullCard();
		// Two pulls give both props once (200 + 1500 cash); the third pull repeats the first.
		Assert.NotSame(firstProp, secondProp);
		Assert.Equal(1700f, firstProp.cash + secondProp.cash);
		Assert.Same(firstProp, props.PullCard());

		BrainManager();
		EnemyBrainSpawn spawn = new GameObject("Spawn").AddComponent<EnemyBrainSpawn>();
		spawn.spawnTime = 1000f;
		spawn.useAIBrain = true;
		// The starting health of 1 and the empty receive string are replaced by the card and the
		// Grunt definition.
		EnemyBaseController body = Enemy("Grunt", new Vector3(0f, 0f, 10f), 1f, string.Empty);
		manager.SetupEnemy(body.gameObject, spawn, grunt);

		Assert.Equal(150f, body.GetHealth());
		Assert.Same(body, spawn.enemyController);
		Assert.Same(spawn, body.spawnNode);
		Assert.Equal("melee", body.aiBrain.behaviour);
		Run(1);
		// The definition's BASE%80 applies: 100 × 80% = 80, so 150 − 80 = 70.
		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, Bullet(100f));
		Assert.Equal(70f, body.GetHealth());
	}

	[Fact]
	public void PresetsGiveTheBrainItsAnimSetAndThreatAndAnUnknownPresetNothing()
	{
		BrainManager("Enemy_Melee", "Enemy_Shield", "Enemy_HeavyWeaponStrafe");
		EnemyBrainSpawn spawn = new GameObject("Spawn").AddComponent<EnemyBrainSpawn>();
		spawn.spawnTime = 1000f;
		EnemyBaseController meleeEnemy = Enemy("Grunt", Vector3.zero, 100f, string.Empty);
		// Presets match without regard to case, so "Melee" picks Enemy_Melee and gives threat 10.
		AIBrain melee = Brain(meleeEnemy, "Melee");
		meleeEnemy.SetSpawnNode(spawn);
		AIBrain shield = Brain(Enemy("Grunt Shield", new Vector3(3f, 0f, 0f), 100f, string.Empty), "heavyorshield");
		// A preset name matching none leaves no controller, threat 1 and no anim set.
		AIBrain unknown = Brain(Enemy("Grunt 2", new Vector3(6f, 0f, 0f), 100f, string.Empty), "nosuchpreset");
		Run(2);

		Assert.Equal("ENEMY_MELEE", melee.ownerAnim.runtimeAnimatorController.name.ToUpper());
		Assert.Equal(10f, melee.threat);
		Assert.Equal("Enemy_Shield", shield.animSetString);
		Assert.Null(unknown.ownerAnim.runtimeAnimatorController);
		Assert.Equal(1f, unknown.threat);
		Assert.Equal(string.Empty, unknown.animSetString ?? string.Empty);
	}

	[Fact]
	public void MoveToAndPatrolWalkThePositionPointsAndStopAtTheLast()
	{
		BrainManager();
		EnemyBrainSpawn spawn = new GameObject("Spawn").AddComponent<EnemyBrainSpawn>();
		spawn.spawnTime = 1000f;
		for (int i = 0; i < 3; i++)
		{
			GameObject point = new GameObject("Point" + i);
			point.transform.position = new Vector3(0f, 0f, 10f * i);
			spawn.positionPoints.Add(point.transform);
		}
		EnemyBaseController enemy = Enemy("Grunt", new Vector3(5f, 0f, 5f), 100f, string.Empty);
		// On the first frame the brain snaps the enemy to the first point and heads for the next;
		// deleteAtEnd=false keeps the enemy once the last point is reached.
		AIBrain brain = Brain(enemy, "moveto patrol:deleteAtEnd=false");
		enemy.SetSpawnNode(spawn);
		Run(1);

		Assert.Equal(Vector3.zero, enemy.transform.position);
		Assert.Equal(new Vector3(0f, 0f, 10f), brain.vStandPos);
		Assert.Equal((int)AIAction_MoveTo.MovementMode.Walk, enemy.anim.GetInteger(AIAction_MoveTo.animID_MoveMode));
		// Facing +z, toward (0, 0, 10), is a yaw of 0.
		Assert.InRange(enemy.transform.eulerAngles.y, -0.01f, 0.01f);

		// The test places the enemy by hand; being 1 unit short of the target already counts as
		// arrived, so the stand position advances to the third point.
		enemy.transform.position = new Vector3(0f, 0f, 9f);
		Run(1);
		Assert.Equal(new Vector3(0f, 0f, 20f), brain.vStandPos);

		enemy.transform.position = new Vector3(0f, 0f, 14f);
		Run(1);
		enemy.transform.position = new Vector3(0f, 0f, 19f);
		Run(1);
		// One unit from the last point it stops, and the move mode turns Idle.
		Assert.Equal((int)AIAction_MoveTo.MovementMode.Idle, enemy.anim.GetInteger(AIAction_MoveTo.animID_MoveMode));
		Assert.False(enemy.IsFlaggedForRemoval());
	}

	[Fact]
	public void AnAlerterAlertsTheBrainsInItsRadiusThatListenToItsType()
	{
		BrainManager();
		AIBrain near = Brain(Enemy("Near", new Vector3(1f, 0f, 0f), 100f, string.Empty), "alert");
		AIBrain far = Brain(Enemy("Far", new Vector3(30f, 0f, 0f), 100f, string.Empty), "alert");
		AIBrain deaf = Brain(Enemy("Deaf", new Vector3(-1f, 0f, 0f), 100f, string.Empty), "alert");
		// Deaf listens only for Visual alerts, so an Audible alert passes it by even at 1 unit.
		deaf.alertTo = AIAlerter.AlertType.Visual;
		Run(1);

		AIAlerter alerter = new GameObject("Shot").AddComponent<AIAlerter>();
		alerter.alertType = AIAlerter.AlertType.Audible;
		alerter.radius = 5f;
		// The alerter sits at the origin, so Near (1 unit) is inside radius 5 and Far (30 units)
		// is not.
		Run(2);

		Assert.True(near.ownerAnim.GetBool(AIBrainManager.animID_IsAlert));
		Assert.False(far.ownerAnim.GetBool(AIBrainManager.animID_IsAlert));
		Assert.False(deaf.ownerAnim.GetBool(AIBrainManager.animID_IsAlert));
	}

	[Fact]
	public void AClipEmptiesAndTheReloadRefillsItAfterTheReloadTimeOfTheData()
	{
		Assert.False(WeaponDatabase.LoadCraftParts("{broken"));
		// the automatic of the weapon card data: BASE=8, clip=30 reload=2, rof=10
		WeaponDatabase.WeaponInstance instance = CharacterGameplayTests.AutomaticInstance();
		Assert.Equal(8f, instance.bulletAttack);
		Assert.True(instance.CraftWeapon());
		EnemyBaseController enemy = Enemy("Grunt", Vector3.zero, 100f, string.Empty);
		GameObject weaponObject = new GameObject("Weapon");
		WeaponProjectile weapon = weaponObject.AddComponent<WeaponProjectile>();
		weapon.weaponTipLocator = weaponObject.transform;
		weapon.doMuzzleFlash = false;
		// as WeaponManager.BindWeaponPackage binds a weapon
		weapon.ownerType = Weapon.OwnerType.Enemy;
		weapon.BindWeaponDB(instance);
		weapon.RegisterWeapon(weaponObject);
		enemy.SetWeapon(weaponObject.transform);
		Run(1);
		Assert.Equal(30, weapon.GetCurrentClipAmmo());

		Assert.True(weapon.FireAutomatic(null));
		// At rof 10, 30 rounds take 3 s, and 70 frames are 3.5 s, enough to empty the clip.
		Run(70);
		Assert.Equal(0, weapon.GetCurrentClipAmmo());
		Assert.False(weapon.CanFire());

		// Starts the reload, and firing is refused while it runs.
		enemy.DoAmmoSwap();
		Assert.False(weapon.FireAutomatic(null));
		// 30 frames are 1.5 s, short of the 2 s reload; 15 more make 2.25 s, past it, and the clip
		// is full again.
		Run(30);
		Assert.Equal(0, weapon.GetCurrentClipAmmo());
		Run(15);
		Assert.Equal(30, weapon.GetCurrentClipAmmo());
		Assert.True(weapon.CanFire());

		weapon.attackDamageHandler = new DamageHandler();
		weapon.attackDamageHandler.ParseAttacker("clip#+2", weapon.WeaponDBInstance);
		// clip#+2 raises the capacity from 30 to 32; passing true gives the data's 30 without the
		// handler's add.
		Assert.Equal(32, weapon.GetClipCapacity());
		Assert.Equal(30, weapon.GetClipCapacity(true));
	}

	[Fact]
	public void EnemiesAreEnemyTargetsUntilTheyDieOrGo()
	{
		EnemyBaseController first = Enemy("Grunt", new Vector3(0f, 0f, 10f), 10f, "BASE%100");
		EnemyBaseController second = Enemy("Grunt 2", new Vector3(3f, 0f, 10f), 10f, "BASE%100");
		GameObject crate = new GameObject("Crate");
		crate.AddComponent<TargetMarker>().targetType = TargetMarker.TargetType.Environment;
		// Enemies carry a TargetMarker that the test never adds.
		Run(1);

		HashSet<TargetMarker> enemies = TargetMarkerManager.GetTargetMarkerList(TargetMarker.TargetType.Enemy);
		Assert.Equal(2, enemies.Count);
		Assert.Single(TargetMarkerManager.GetTargetMarkerList(TargetMarker.TargetType.Environment));
		TargetMarker firstMarker = first.GetComponent<TargetMarker>();
		Assert.Equal(TargetMarkerManager.TargetMarkerState.Active, TargetMarkerManager.GetTargetMarkerState(firstMarker));

		Shoot(new Vector3(0f, 1f, 0f), Vector3.forward, Bullet(20f));
		// 20 damage on 10 health kills the first enemy, and its marker turns Inactive.
		Assert.Equal(TargetMarkerManager.TargetMarkerState.Inactive, TargetMarkerManager.GetTargetMarkerState(firstMarker));

		Object.Destroy(second.gameObject);
		// Destroy takes effect at the end of the frame, so a frame runs before the enemy list
		// shrinks from two to one.
		Run(1);
		Assert.Single(TargetMarkerManager.GetTargetMarkerList(TargetMarker.TargetType.Enemy));
	}

	[Fact]
	public void AnExplosionHurtsTheTargetsOfItsTypeFullyInsideItsRadiusLessToTheOuterRadiusAndNoneBeyond()
	{
		EnemyBaseController near = Enemy("Near", new Vector3(1f, 0f, 0f), 100f, string.Empty);
		EnemyBaseController edge = Enemy("Edge", new Vector3(3f, 0f, 0f), 100f, string.Empty);
		EnemyBaseController far = Enemy("Far", new Vector3(6f, 0f, 0f), 100f, string.Empty);
		Run(1);

		// as WeaponThrown sets up the explosion it spawns
		SplashDamage splash = new GameObject("Explosion").AddComponent<SplashDamage>();
		// The explosion at the origin deals 40, in full inside 2 units and fading out to 4 units.
		splash.SetSplashDamage(40f);
		splash.radius = 2f;
		splash.radiusOuter = 4f;
		splash.SetTargetType(TargetMarker.TargetType.Enemy);
		Run(2);

		// Near at 1 takes the full 40; Edge at 3, midway from 2 to 4, takes half, 20; Far at 6
		// takes nothing.
		Assert.Equal(60f, near.GetHealth());
		Assert.Equal(80f, edge.GetHealth());
		Assert.Equal(100f, far.GetHealth());

		SplashDamage other = new GameObject("Explosion 2").AddComponent<SplashDamage>();
		other.SetSplashDamage(40f);
		other.radius = 2f;
		// A Player-type explosion passes enemies by, so Near stays at 60.
		other.SetTargetType(TargetMarker.TargetType.Player);
		Run(1);
		Assert.Equal(60f, near.GetHealth());
	}

	[Fact]
	public void TheScopeZoomsInOverItsZoomTimeIsReadyToFireThenZoomsOutAndHides()
	{
		GameObject go = new GameObject("ScopeCamera");
		Camera camera = go.AddComponent<Camera>();
		camera.enabled = false;
		ScopeCamera scope = go.AddComponent<ScopeCamera>();
		scope.camera = camera;
		scope.zoomFieldOfView = 20f;
		scope.zoomTime = 0.2f;
		scope.vInitialWorldLookAtPosition = new Vector3(0f, 0f, 10f);
		Assert.False(scope.InZoom());

		scope.ActivateScopeCamera();
		// Two frames are 0.1 s, half the 0.2 s zoom time, so the field of view is midway from the
		// camera's default 60 to 20, i.e. 40, and the scope is not yet ready.
		Run(2);
		Assert.True(scope.InZoom());
		Assert.False(scope.IsReadyToFire());
		Assert.Equal(40f, camera.fieldOfView, 3);
		Run(2);
		Assert.True(scope.IsReadyToFire());
		Assert.Equal(20f, camera.fieldOfView, 3);

		// A positive x adjustment turns the view right, giving forward a positive x.
		scope.AdjustAiming(new Vector3(0.25f, 0f, 0f));
		Assert.True(camera.transform.forward.x > 0.05f);
		scope.SetCameraRecoilAnimations(go.AddComponent<Animation>());
		scope.Fire();

		// Readiness drops at once, while zooming out takes the zoom time: still zoomed after one
		// frame, done after five (0.25 s), with the camera disabled and back at 60.
		scope.DeactivateScopeCamera();
		Assert.False(scope.IsReadyToFire());
		Run(1);
		Assert.True(scope.InZoom());
		Run(4);
		Assert.False(scope.InZoom());
		Assert.False(camera.enabled);
		Assert.Equal(60f, camera.fieldOfView, 3);
	}
}
