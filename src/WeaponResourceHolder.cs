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

	public static RuntimeAnimatorController AnimController(AnimControllerType type)
	{
		throw new NotImplementedException();
	}

	public static RuntimeAnimatorController AnimControllerStanding(AnimControllerType type)
	{
		throw new NotImplementedException();
	}

	public static RuntimeAnimatorController AnimControllerAlly(AnimControllerType type)
	{
		throw new NotImplementedException();
	}

	public static GameObject ProjectileSetPrefabs(ProjectileSetTypes type)
	{
		throw new NotImplementedException();
	}
}
