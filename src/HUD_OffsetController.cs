using UnityEngine;

/// <summary>
/// Animates the offset of a job card.
/// </summary>
public class HUD_OffsetController : MonoBehaviour
{
}
