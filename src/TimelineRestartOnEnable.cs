/*
 * Rewinds the sibling TimelineController to time zero each time this component is enabled.
 */
using UnityEngine;

public class TimelineRestartOnEnable : MonoBehaviour {

	private ZALVATIA.TimelineController controller;

	// Use this for initialization
	void Awake ()
	{
		controller = GetComponent<ZALVATIA.TimelineController>();
	}

	void OnEnable()
	{
		// Skipped when Awake found no controller on this object.
		if (controller != null) {
			controller.Time = 0f;
		}
	}

	void OnDestroy()
	{
		controller = null;
	}
}
