using UnityEngine;

/// <summary>
/// This is a link between a <Trigger> event and a method within a script.
/// </summary>
[System.Serializable]
public sealed class TriggerLink
{
    public GameObject targetObject;                 // The targeted GameObject
    public Component targetComponent;               // The specific component on the target
    public bool foldoutState = true;                // The state of the "foldout" button in the editor
    public string triggerEvent = string.Empty;      // Name of the trigger's event
    public string targetFunction = string.Empty;    // Name of the target method
}
