/*
 * Keeps the level's enemy data and turns deck cards into enemies. LoadData asks the server data
 * manager for the enemy data file and hands it LoadEnemyData, which fills the definition, skin
 * group and deck set maps. LoadEnemies_Async then loads the bodies for the active mission's cards.
 * SpawnEnemy pulls a card from a spawn's deck and builds the body from a random skin of the card's
 * group. SetupEnemy then fits health, bone damage handlers, brain and weapon, with the weapon's
 * damage worked out by SetWeaponDPS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The registry of enemies and players in a level: the main player, spawning, deaths, weapon
/// damage, the shared shield and crown prefabs, and the enemy data loaded at boot.
/// </summary>
public class EnemyManager : MonoSingletonAuto<EnemyManager>
{
	public enum AnimOverride
	{
		MeleeTwoHanded,
	}

	public Transform shieldPrefab;
	public Transform shieldPrefabCrew;
	public Transform crownPrefab;
	public GameObject commonComponents;
	public int enemiesDied;

	private Dictionary<string, EnemyDefinition> enemyDefinitions = new Dictionary<string, EnemyDefinition>();
	private Dictionary<string, EnemySkinGroup> skinGroups = new Dictionary<string, EnemySkinGroup>();
	private Dictionary<string, string[]> deckSets = new Dictionary<string, string[]>();
	private Dictionary<string, EnemyDeck> enemyDecks = new Dictionary<string, EnemyDeck>();
	private AssetBlob enemyAssets;

	public static Player GetMainPlayer()
	{
		return Player.mainPlayerStatic;
	}

	public static List<Player> GetPlayerList()
	{
		return new List<Player>(FindObjectsOfType<Player>());
	}

	public static float GetMainPlayerHealth()
	{
		Player player = GetMainPlayer();
		if (player == null)
		{
			return 0f;
		}
		return player.GetHealth();
	}

	/// <summary>The main player's health in percent of its maximum.</summary>
	public static float GetMainPlayerHealthPercent()
	{
		Player player = GetMainPlayer();
		if (player == null || player.healthComponent == null)
		{
			return 0f;
		}
		// A normalised health of 0.4 returns 40; with no main player or no health component the
		// result is 0.
		return player.healthComponent.NormalisedHealth() * 100f;
	}

	/// <summary>Pulls an enemy card from the spawn's deck, makes the enemy from its definition at
	/// the spawn point: body, health, weapons, damage, brain. False when none could be made.</summary>
	public static bool SpawnEnemy(CharBaseSpawn spawn)
	{
		EnemyBaseSpawn enemySpawn = spawn as EnemyBaseSpawn;
		// The deck is looked up, and made on first use, before the spawn's type is checked.
		EnemyDeck deck = Instance.EnemyDeck(spawn.enemyDeck);
		if (enemySpawn == null || deck == null)
		{
			return false;
		}
		EnemyCard card = deck.PullCard() as EnemyCard;
		if (card == null)
		{
			return false;
		}
		// Any debug archetype other than the empty string replaces the pulled card with one made
		// from it.
		if (spawn.debugEnemyArchetype != string.Empty)
		{
			card = new EnemyCard(card, spawn.debugEnemyArchetype);
		}
		// Card names are looked up lowercased; an unknown name still yields a definition, and the
		// body lookup then decides whether an enemy is made.
		GameObject body = Instance.EnemyBody(Instance.EnemyDefinition(card.name));
		if (body == null)
		{
			return false;
		}
		GameObject enemyObject = SceneManager.ObjectPools.Instantiate(body, spawn.transform.position, spawn.transform.rotation, null, true);
		if (enemyObject == null)
		{
			return false;
		}
		SceneManager.AddToPartition(enemyObject, PartitionID.Enemy);
		Instance.SetupEnemy(enemyObject, enemySpawn, card);
		return true;
	}

	/// <summary>The deck of a deck set, made (and shuffled) on its first use.</summary>
	public EnemyDeck EnemyDeck(string deckSetID)
	{
		deckSetID = deckSetID.ToLower();
		EnemyDeck deck;
		if (!enemyDecks.TryGetValue(deckSetID, out deck))
		{
			string[] cards;
			if (!deckSets.TryGetValue(deckSetID, out cards))
			{
				return null;
			}
			// Later calls for this set return the same deck object until LoadEnemyData replaces
			// the map.
			deck = new EnemyDeck(cards, true);
			enemyDecks[deckSetID] = deck;
		}
		return deck;
	}

	private GameObject EnemyBody(EnemyDefinition definition)
	{
		EnemySkinGroup skinGroup;
		// Skin group keys are matched as written, not lowercased; a missing group, or one without
		// paths, gives no body.
		if (definition.skinGroup == null || !skinGroups.TryGetValue(definition.skinGroup, out skinGroup) || skinGroup.assetPaths == null || skinGroup.assetPaths.Length == 0)
		{
			return null;
		}
		// Random.Range with ints excludes the top, so any path can be picked: with 3 paths the
		// index is 0, 1 or 2. An asset that is not a GameObject gives null.
		AssetRef assetRef = AssetManager.FindAsset(skinGroup.assetPaths[UnityEngine.Random.Range(0, skinGroup.assetPaths.Length)]);
		if (assetRef == null)
		{
			return null;
		}
		return assetRef.Asset as GameObject;
	}

	/// <summary>Sets up a spawned enemy from its card: health, aggression, damage taken, weapons
	/// and their damage per second, and its brain.</summary>
	public void SetupEnemy(GameObject enemyObject, EnemyBaseSpawn spawn, EnemyCard card)
	{
		EnemyBaseController controller = Helper.GetOrAddComponent<EnemyBaseController>(enemyObject);
		Health health = Helper.GetOrAddComponent<Health>(enemyObject);
		// Current and full health start equal, at a value drawn between HPMin and HPMax;
		// aggression is a percent turned into a fraction, so 75 becomes 0.75.
		float hp = UnityEngine.Random.Range(card.HPMin, card.HPMax);
		health.SetFullHealth(hp, hp);
		controller.healthComponent = health;
		controller.anim = enemyObject.GetComponent<Animator>();
		controller.aggression = card.aggression / 100f;
		controller.damageReceiveString = card.damageReceiveString;
		controller.specialTarget = spawn.eventSpecialTarget;

		foreach (CharacterBoneCollider bone in enemyObject.GetComponentsInChildren<CharacterBoneCollider>(true))
		{
			DamageHandlerCarrier carrier = Helper.GetOrAddComponent<DamageHandlerCarrier>(bone.gameObject);
			// An existing handler on a bone is kept and parsed again; when the card's receive
			// string is empty, it keeps its earlier terms.
			if (carrier.damageHandler == null)
			{
				carrier.damageHandler = new DamageHandler();
			}
			carrier.damageHandler.ParseReceiver(card.damageReceiveString);
		}

		AIBrain brain = null;
		if (spawn.useAIBrain)
		{
			brain = Helper.GetOrAddComponent<AIBrain>(enemyObject);
			brain.enemyCard = card;
			// The spawn's AI actions take the place of the card's AI type unless they are the
			// empty string.
			brain.behaviour = spawn.aiActions != string.Empty ? spawn.aiActions : card.aiType;
			if (spawn.isBoss)
			{
				brain.enemyType = AIBrain.EnemyType.Boss;
			}
			else if (enemyObject.name.Contains("CIV"))
			{
				brain.enemyType = controller.IsFemale() ? AIBrain.EnemyType.CivilianFemale : AIBrain.EnemyType.CivilianMale;
			}
			controller.aiBrain = brain;
		}
		controller.SetSpawnNode(spawn);

		int weaponID = controller.CheckForWeaponOverride(card.weaponID);
		// Only a weapon ID above zero, after the controller's override check, gets a primary
		// weapon; the secondary weapon and the post-setup steps run either way, and the brain's
		// weapon step comes last.
		if (weaponID > 0)
		{
			Weapon.OwnerType ownerType = spawn.isBoss ? Weapon.OwnerType.EnemyBoss : Weapon.OwnerType.Enemy;
			WeaponDatabase.WeaponInstance instance = WeaponDatabase.CreateWeaponInstance(weaponID);
			GameObject weaponObject = instance != null ? MonoSingletonAuto<WeaponManager>.Instance.CreateWeapon(instance, ownerType, controller.GetCharacterTypeMask()) : null;
			if (weaponObject != null)
			{
				Weapon weaponScript = weaponObject.GetComponent<Weapon>();
				if (weaponScript != null)
				{
					weaponScript.attackSource = Weapon.AttackSource.Enemy;
				}
				controller.SetWeapon(weaponObject.transform);
				// Each enemy draws its own damage per second between DPSMin and DPSMax.
				SetWeaponDPS(weaponObject, UnityEngine.Random.Range(card.DPSMin, card.DPSMax), card.damageWeaponString);
			}
		}
		controller.SetupSecondaryWeapon(card);
		controller.PostWeaponSetup();
		if (brain != null)
		{
			brain.PostWeaponAdd();
		}

		spawn.enemy = enemyObject.transform;
		spawn.enemyController = controller;
	}

	public static void EnemyHasDied()
	{
		Instance.enemiesDied++;
	}

	/// <summary>Gives the weapon an attack handler that deals the damage per second over its rate
	/// of fire and blast count, with the enemy's damage string.</summary>
	public static void SetWeaponDPS(GameObject weapon, float dps, string damageString)
	{
		WeaponProjectile weaponScript = weapon.GetComponent<WeaponProjectile>();
		if (weaponScript == null || weaponScript.WeaponDBInstance == null)
		{
			return;
		}
		// The floors keep the division finite: a rate of fire of at least 0.0001 and at least one
		// blast. With dps 30, 5 shots a second and 3 blasts, each blast gets BASE=2.
		float shotsPerSecond = Mathf.Max(weaponScript.WeaponDBInstance.bulletsPerSecond, 0.0001f);
		int blasts = Mathf.Max(weaponScript.WeaponDBInstance.blastCount, 1);
		// The invariant culture writes a decimal point, which ParseModifiers reads back with the
		// same culture.
		string attackString = "BASE=" + (dps / shotsPerSecond / blasts).ToString(System.Globalization.CultureInfo.InvariantCulture);
		if (!string.IsNullOrEmpty(damageString))
		{
			attackString += " " + damageString;
		}
		DamageHandler handler = new DamageHandler();
		weaponScript.attackDamageHandler = handler;
		attackString = MonoSingletonAuto<MetaAbilityManager>.Instance.ModifyEnemyDamageString(attackString, weaponScript);
		// The BASE= term follows the seeded bulletAttack and so replaces it; the enemy's string
		// comes after, so a BASE= in it would replace this one in turn.
		handler.ParseAttacker(attackString, weaponScript.WeaponDBInstance);
		handler.ParseConditionStrings();
	}

	public void RegisterCommonComponents(GameObject commonComponents)
	{
		this.commonComponents = commonComponents;
	}

	public void RegisterShieldPrefabs(Transform shield, Transform shieldCrew)
	{
		shieldPrefab = shield;
		shieldPrefabCrew = shieldCrew;
	}

	public void RegisterCrown(Transform crown)
	{
		crownPrefab = crown;
	}

	/// <summary>Whether this shot of an enemy of this accuracy (0 to 100 percent) hits the player.</summary>
	public bool TimeToHitPlayer(float accuracy)
	{
		// An accuracy of 25 hits on about a quarter of calls; 0 or below never hits.
		return UnityEngine.Random.Range(0f, 100f) < accuracy;
	}

	/// <summary>The definition of an enemy archetype; an unknown one has no weapons and no damage
	/// string.</summary>
	public EnemyDefinition EnemyDefinition(string definitionName)
	{
		EnemyDefinition definition;
		if (definitionName != null && enemyDefinitions.TryGetValue(definitionName.ToLower(), out definition))
		{
			return definition;
		}
		// An unknown or null name gets a new definition with that name as its friendlyID; it is
		// not stored, so each call makes another.
		definition = new EnemyDefinition();
		definition.friendlyID = definitionName;
		return definition;
	}

	public IEnumerator LoadEnemies_Async()
	{
		enemyAssets = new AssetBlob();
		if (MissionManager.ActiveMissionInstance != null)
		{
			// Only the skin groups of the active mission's cards are queued; with no active
			// mission the blob stays empty and the load still runs.
			foreach (EnemyCard card in MissionManager.ActiveMissionInstance.AllEnemyCards())
			{
				EnemySkinGroup skinGroup;
				string group = EnemyDefinition(card.name).skinGroup;
				if (group != null && skinGroups.TryGetValue(group, out skinGroup) && skinGroup.assetPaths != null)
				{
					enemyAssets.AddAssets(skinGroup.assetPaths);
				}
			}
		}
		yield return StartCoroutine(enemyAssets.LoadAndYield(true));
	}

	public IEnumerator UnloadEnemies_Async()
	{
		if (enemyAssets != null)
		{
			// Clearing the blob lets a later load start fresh and makes a second unload do
			// nothing.
			enemyAssets.Unload();
			enemyAssets = null;
		}
		yield break;
	}

	/// <summary>The enemy data file: archetype definitions, skin groups and deck sets.</summary>
	private class EnemyData
	{
		public List<EnemyDefinition> enemyDefinitions;
		public List<EnemySkinGroup> enemySkinGroups;
		public List<EnemyDeckSet> enemyDeckSets;
	}

	public void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("EnemyData.JSON", LoadEnemyData);
	}

	/// <summary>Reads the enemy data; each deck set lists the enemy cards (their profile strings)
	/// of one deck, dealt on its first use.</summary>
	public bool LoadEnemyData(string data)
	{
		try
		{
			// The maps are built in locals and swapped in only once all three parse, so a failure
			// at any step returns false and leaves the old data in place.
			EnemyData enemyData = ZalleLix.ToObject<EnemyData>(data, ZalleLix.JsonLib.FastJson);
			Dictionary<string, EnemyDefinition> definitions = new Dictionary<string, EnemyDefinition>();
			foreach (EnemyDefinition definition in enemyData.enemyDefinitions)
			{
				// A later entry with the same key replaces an earlier one; definition and deck set
				// keys are lowercased, group keys are not.
				definitions[definition.friendlyID.ToLower()] = definition;
			}
			Dictionary<string, EnemySkinGroup> groups = new Dictionary<string, EnemySkinGroup>();
			foreach (EnemySkinGroup group in enemyData.enemySkinGroups)
			{
				groups[group.groupKey] = group;
			}
			Dictionary<string, string[]> decks = new Dictionary<string, string[]>();
			foreach (EnemyDeckSet deckSet in enemyData.enemyDeckSets)
			{
				decks[deckSet.deckSetID.ToLower()] = deckSet.decks;
			}
			enemyDefinitions = definitions;
			skinGroups = groups;
			deckSets = decks;
			// Decks made from the old sets are dropped, so the next use builds them from the new
			// data.
			enemyDecks = new Dictionary<string, EnemyDeck>();
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}
}
