using UnityEngine;

/// <summary>
/// The trail drawn behind a projectile.
/// </summary>
public class Trail : MonoBehaviour
{
}
