using UnityEngine;

/// <summary>
/// A group of destructible props damaged as one: its next damage stage and the effects played at
/// half life and when it is destroyed.
/// </summary>
public class DestructibleGroup : MonoBehaviour
{
	public GameObject nextDamageLevel;
	public GameObject destroyedEffect;
	public GameObject halflifeEffect;
}
