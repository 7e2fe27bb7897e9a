using UnityEngine;

/// <summary>
/// One damage stage of a destructible prop: the object it turns into next and the effect played
/// when it is destroyed.
/// </summary>
public class DamageLevel : MonoBehaviour
{
	public GameObject nextDamageLevel;
	public GameObject destroyedEffect;
}
