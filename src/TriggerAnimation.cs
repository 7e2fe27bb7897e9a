using UnityEngine;

/// <summary>
/// Trigger for animation based effects.
/// </summary>
public sealed class TriggerAnimation : Trigger
{
	// ---------------------------------------------------- Trigger Functions ------------------------------------------
	[TriggerFunction()]
	public void PlayDefaultAnimation()
	{
		// Fetches the default Animation component from our hierarchy, including any children we may have
        Animation anim = this.gameObject.GetComponentInChildren<Animation>();
        if(anim)
        {
            anim.Play();
        }
	}
}
