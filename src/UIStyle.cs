using UnityEngine;

/// <summary>
/// Describes a style that can be bound to UIElements.
/// </summary>
public class UIStyle : ScriptableObject
{
}

/// <summary>
/// Describes data in a Style.
/// </summary>
[System.Serializable]
public sealed class UIStyleData
{
}
