/*
 * Follows the main camera each frame, using its starting local position and rotation as offsets
 * from it.
 */
using UnityEngine;

public class TrackCamera : MonoBehaviour
{
	private Vector3 initialPosition;
	private Quaternion initialRotation;

	void Start()
	{
		initialPosition = transform.localPosition;
		initialRotation = transform.localRotation;
	}

	void Update()
	{
		Camera cam = Camera.main;
		
		if(cam)
		{
			// The offset is added along world axes and is not rotated with the camera.
			transform.position = cam.transform.position + initialPosition;
			transform.rotation = cam.transform.rotation * initialRotation;
		}
	}
}
