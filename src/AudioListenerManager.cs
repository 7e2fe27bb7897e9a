/*
 * Keeps one AudioListener on the singleton's object and, every frame, moves it to the position and
 * rotation of the most recently added proxy. When no proxies remain, the listener goes back to the
 * world origin with identity rotation.
 */
using System.Collections.Generic;
using UnityEngine;
using EventSet = ZALVATIA.EventSet;

public class AudioListenerManager : MonoSingletonAuto<AudioListenerManager> {

	AudioListener audioListener;
	List<AudioListenerProxy> listenerProxies = new List<AudioListenerProxy>();
	void Start () 
	{
		audioListener = Helper.GetOrAddComponent<AudioListener>(gameObject);
		
		RegisterEventListeners();
	}

	void Update()
	{
		UpdateListener();
	}
	
	public void AddListenerProxy(AudioListenerProxy listenerProxy)
	{
		// Inserting at the front makes the newest proxy the one followed; removing it falls back
		// to the next newest.
		listenerProxies.Insert(0, listenerProxy);
	}

	public void RemoveListenerProxy(AudioListenerProxy listenerProxy)
	{
		listenerProxies.Remove(listenerProxy);
	}

	private void UpdateListener()
	{
		if (listenerProxies.Count == 0)
		{
			gameObject.transform.position = Vector3.zero;
			gameObject.transform.rotation = Quaternion.identity;
			return;
		}

		gameObject.transform.position = listenerProxies[0].gameObject.transform.position;
		gameObject.transform.rotation = listenerProxies[0].gameObject.transform.rotation;
	}

	private void RegisterEventListeners()
	{
		var dgt = new EventSet.EventDelegate(
			(MonoBehaviour obj, System.EventArgs args) =>{ OnSceneReady();});

		EventManager.AddListener("OnSceneReady", dgt);
	}
	private void OnSceneReady()
	{
	}
}
