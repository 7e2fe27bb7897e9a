/*
 * Moves a camera from where it was placed toward a boom point set off from the vehicle's track
 * point, easing in over trackTime seconds, and reapplies a fixed rotation and field of view every
 * frame. Start finds the vehicle, passes its velocity and this camera to the section controller,
 * parents the sky box to the camera and records the start position. CameraPosition reads
 * vehicleController, which is set only in Start.
 */
using UnityEngine;

public class DriveByCamera : MonoBehaviour
{
	public Vector3 cameraOriginOffset = Vector3.zero;
	public Vector3 cameraBoomAngle = Vector3.zero;
	public float cameraBoomLength = 1.0f;
	public Vector3 cameraAngle = Vector3.zero;
	public float cameraFOV = 12.0f;

	float trackTime = 4.0f;

	void Start()
	{
		FindVehicleController();
		
		SectionController.Instance.CalculateTotalDistance(vehicleController.Velocity, 90.0f);
		SectionController.Instance.AttachCamera(GetComponent<Camera>());

		AttachSkyBox();

		// Taken after setup, so the blend starts from where the camera sits in the scene.
		startPos = transform.position;
	}

	DriveByVehicleController vehicleController;

	float velocity;
	float currentTime;
	Vector3 startPos;

	void Update()
	{
		TrackVehicle();
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;

		if (vehicleController != null)
		{
			Gizmos.DrawLine(vehicleController.CameraTrackPoint(), CameraPosition());
			Gizmos.DrawSphere(CameraPosition(), 0.25f);
		}
	}

	Vector3 CameraPosition()
	{
		Vector3 orign = vehicleController.CameraTrackPoint() + cameraOriginOffset;

		Quaternion quat = Quaternion.Euler(cameraBoomAngle);
		// The boom is a forward vector of cameraBoomLength turned by the Euler angles; angle
		// (0,90,0) with length 1 gives offset (1,0,0).
		Vector3 boom = quat * (Vector3.forward * cameraBoomLength);

		Vector3 final = orign + boom;

		return final;
	}


	void TrackVehicle()
	{
		Vector3 targetLerp = CameraPosition();

		// Final running position.
		Vector3 pos = Vector3.Lerp(startPos, targetLerp, currentTime / trackTime);

		// Technically we want a single run-time so jump time as soon as we've settled.
		float trackingEndTime = 3.0f * (trackTime / 4.0f);
		// With trackTime 4 the cutoff is 3 s; after it the step shrinks by 1-(currentTime-3), so
		// at 3.5 s it is half a frame and near 4 s almost zero.
		float dt = (currentTime < trackingEndTime) ? Time.deltaTime : (1.0f - (currentTime - trackingEndTime)) * Time.deltaTime;
		
		currentTime += dt;
		// The clamp keeps the lerp fraction at or below 1.
		currentTime = Mathf.Min(currentTime, trackTime);

		transform.position = pos;
		transform.rotation = Quaternion.Euler(cameraAngle);

		GetComponent<Camera>().fieldOfView = cameraFOV;
	}

	void FindVehicleController()
	{
		// Passing true also searches inactive children; only the first controller found is used.
		DriveByVehicleController[] controllers = MonoSingleton<LevelController>.Instance.GetComponentsInChildren<DriveByVehicleController>(true);

		if (controllers.Length > 0)
			vehicleController = controllers[0];
	}

	void AttachSkyBox()
	{
		GameObject skyBox = GameObject.FindGameObjectWithTag("SkyBox");

		if (skyBox)
		{
			// Parenting makes the sky box move with the camera.
			skyBox.transform.parent = transform;
		}
	}
}
