/*
 * Adds itself to the listener manager on enable, and removes itself on disable only if the manager
 * still exists.
 */
using UnityEngine;

public class AudioListenerProxy : MonoBehaviour {

	void OnEnable()
	{
		AudioListenerManager.Instance.AddListenerProxy(this);
	}


	void OnDisable()
	{
		if (AudioListenerManager.ValidInstance())
			AudioListenerManager.Instance.RemoveListenerProxy(this);
	}
}
