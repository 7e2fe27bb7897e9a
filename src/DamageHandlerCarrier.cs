using UnityEngine;

/// <summary>
/// Holds the damage handler of the object it sits on (a bone collider, a player).
/// </summary>
public class DamageHandlerCarrier : MonoBehaviour
{
	public DamageHandler damageHandler;
}
