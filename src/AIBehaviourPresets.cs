/*
 * A serializable pairing of a behaviour name with an AI action string.
 */
using UnityEngine;

[System.Serializable]
public class AIBehaviourPresets
{
#pragma warning disable 0649
    public string behaviourName = string.Empty;
    public string aiActionString = string.Empty;
#pragma warning restore 0649
}
