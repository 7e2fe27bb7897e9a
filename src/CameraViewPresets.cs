/*
 * Copies a chosen preset camera's local position, rotation and field of view onto one cover-point
 * camera; when the debug flag is set, each Update, edit mode included, draws a red cross and a
 * blue forward line at that camera.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class CameraViewPresets : MonoBehaviour
{
	
	public List<Camera> cameraViews = new List<Camera>();
	public bool alwaysDebugDisplay;
	
	public Camera coverPointCamera;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(coverPointCamera != null
			&& alwaysDebugDisplay == true)
		{
			// cross at the camera and line in view direction
			Vector3 middlePosition = coverPointCamera.transform.position;
			
			float rayLength = 0.25f;
			// Each red line reaches 0.25 either side of the camera, giving half-unit arms.
			Debug.DrawLine(middlePosition + Vector3.up * rayLength, middlePosition - Vector3.up * rayLength, Color.red);
			Debug.DrawLine(middlePosition + Vector3.forward * rayLength, middlePosition - Vector3.forward * rayLength, Color.red);
			Debug.DrawLine(middlePosition + Vector3.left * rayLength, middlePosition - Vector3.left * rayLength, Color.red);
			Debug.DrawLine(middlePosition, middlePosition + coverPointCamera.transform.forward * 100.0f, Color.blue);	
		}
	}
	
	public void SetCoverPointCamera(Camera targetCamera)
	{
		if(coverPointCamera != null)
		{
			// Local values are copied, so the result matches the preset only when both cameras
			// share a parent space.
			coverPointCamera.transform.localPosition = targetCamera.transform.localPosition;
			coverPointCamera.transform.localRotation = targetCamera.transform.localRotation;
			coverPointCamera.fieldOfView = targetCamera.fieldOfView;
		}
	}
}
