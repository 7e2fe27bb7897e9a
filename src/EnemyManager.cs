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

	public static Player GetMainPlayer()
	{
		throw new NotImplementedException();
	}

	public static List<Player> GetPlayerList()
	{
		throw new NotImplementedException();
	}

	public static float GetMainPlayerHealth()
	{
		throw new NotImplementedException();
	}

	public static float GetMainPlayerHealthPercent()
	{
		throw new NotImplementedException();
	}

	public static bool SpawnEnemy(CharBaseSpawn spawn)
	{
		throw new NotImplementedException();
	}

	public static void EnemyHasDied()
	{
		throw new NotImplementedException();
	}

	public static void SetWeaponDPS(GameObject weapon, float dps, string damageString)
	{
		throw new NotImplementedException();
	}

	public void RegisterCommonComponents(GameObject commonComponents)
	{
		throw new NotImplementedException();
	}

	public void RegisterShieldPrefabs(Transform shield, Transform shieldCrew)
	{
		shieldPrefab = shield;
		shieldPrefabCrew = shieldCrew;
	}

	public void RegisterCrown(Transform crown)
	{
		throw new NotImplementedException();
	}

	public bool TimeToHitPlayer(float accuracy)
	{
		throw new NotImplementedException();
	}

	public EnemyDefinition EnemyDefinition(string definitionName)
	{
		throw new NotImplementedException();
	}

	public IEnumerator LoadEnemies_Async()
	{
		throw new NotImplementedException();
	}

	public IEnumerator UnloadEnemies_Async()
	{
		throw new NotImplementedException();
	}

	public void LoadData()
	{
		throw new NotImplementedException();
	}
}
