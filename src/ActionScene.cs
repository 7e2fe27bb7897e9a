using UnityEngine;

/// <summary>
/// A group of action elements that plays at a cover point.
/// </summary>
public class ActionScene : MonoBehaviour
{
}
