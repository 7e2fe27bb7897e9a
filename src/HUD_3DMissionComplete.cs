using UnityEngine;

/// <summary>
/// The mission-complete HUD sequence; SequenceComplete is set once it has played.
/// </summary>
public class HUD_3DMissionComplete : MonoSingleton<HUD_3DMissionComplete>
{
	public bool SequenceComplete;
}
