using UnityEngine;

/// <summary>
/// Marks the collider of a vehicle.
/// </summary>
public class CarCollider : MonoBehaviour
{
}
