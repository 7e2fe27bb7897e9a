/*
 * Forwards Unity's OnAnimatorIK callback and two animation-event methods to C# events, so other
 * components can subscribe to them. Each relay first checks for subscribers, and a call that has
 * none does nothing.
 */
using UnityEngine;

public sealed class IKProxy : MonoBehaviour
{

	public delegate void OnAnimatorIKHandler(int layerIndex);
	public event OnAnimatorIKHandler onAnimatorIKEvent;

	void OnAnimatorIK(int layerIndex)
	{
		if (onAnimatorIKEvent != null)
		{
			onAnimatorIKEvent(layerIndex);
		}
    }

	public delegate void OnEvent_ThrowGrenade(int i);
	public event OnEvent_ThrowGrenade onEvent_ThrowGrenade;

	public void Event_ThrowGrenade(int i)
	{
       	if( onEvent_ThrowGrenade != null)
        {
            onEvent_ThrowGrenade(i);
        }
	}

	public delegate void OnEvent_PlaySound(string s);
	public event OnEvent_PlaySound onEvent_PlaySound;

    public void AnimEventPlaySound(string s)
	{
		if (onEvent_PlaySound != null){
            onEvent_PlaySound(s);
        }
	}

}
