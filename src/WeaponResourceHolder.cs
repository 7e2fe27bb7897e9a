/*
 * Resolves animator controllers and projectile-set prefabs by enum from the arrays of a
 * WeaponResourceHolder found in the scene. Each static accessor hands Pick a selector for one
 * array and the enum value as the index, so each array must list its entries in enum order. Pick
 * returns null when no holder is found or the index is outside the array.
 */
using System;
using UnityEngine;

/// <summary>
/// The animator controllers of each weapon animation type and the projectile-set prefabs of
/// each projectile-set type.
/// </summary>
public class WeaponResourceHolder : MonoBehaviour
{
	public enum AnimControllerType
	{
		Regular,
		Rifle,
	}

	public enum ProjectileSetTypes
	{
		Set_AR,
	}

	public RuntimeAnimatorController[] animControllers;
	public RuntimeAnimatorController[] animControllersStanding;
	public RuntimeAnimatorController[] animControllersAlly;
	public GameObject[] projectileSetPrefabs;

	/// <summary>
	/// Searches the loaded scene on every call; nothing is cached.
	/// </summary>
	private static T Pick<T>(Func<WeaponResourceHolder, T[]> list, int index) where T : class
	{
		WeaponResourceHolder holder = FindObjectOfType<WeaponResourceHolder>();
		if (holder == null)
		{
			return null;
		}
		T[] items = list(holder);
		if (items == null || index < 0 || index >= items.Length)
		{
			return null;
		}
		return items[index];
	}

	public static RuntimeAnimatorController AnimController(AnimControllerType type)
	{
		return Pick(x => x.animControllers, (int)type);
	}

	public static RuntimeAnimatorController AnimControllerStanding(AnimControllerType type)
	{
		return Pick(x => x.animControllersStanding, (int)type);
	}

	public static RuntimeAnimatorController AnimControllerAlly(AnimControllerType type)
	{
		return Pick(x => x.animControllersAlly, (int)type);
	}

	public static GameObject ProjectileSetPrefabs(ProjectileSetTypes type)
	{
		return Pick(x => x.projectileSetPrefabs, (int)type);
	}
}
