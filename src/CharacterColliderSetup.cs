/*
 * Defines serializable hit data for one character bone, plus a component holding low and high
 * CharacterColliderSetup references.
 */
using System;
using UnityEngine;

[System.Serializable]
public class colliderPart
{
	public Collider collider = null;
	//selection weight act to make certain collider/bone more likely in character raycasts
	public int raycastSelectWeight = 0;
	public int colliderScore = 0;

	public string boneName = string.Empty;
	public string damageString = string.Empty;
	public HitInfo.DamageType damageType;


	/// <summary>
	/// The constructor leaves raycastSelectWeight at zero and damageType at its default value.
	/// </summary>
	public colliderPart(Collider col, string bName, string damString, int colScore)
	{
		collider = col;
		boneName = bName;
		damageString = damString;
		colliderScore = colScore;
	}
}

public class CharacterColliderSets : MonoBehaviour
{
	public CharacterColliderSetup collidersLow;
	public CharacterColliderSetup collidersHigh;

	public bool debugAutoApplyOnRun = false;

	void Awake()
	{
	
	}
}

/// <summary>
/// The hit zones (colliderPart) of one character, at one level of detail.
/// </summary>
public class CharacterColliderSetup : MonoBehaviour
{
}
