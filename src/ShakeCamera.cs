/*
 * On start asks CameraManager for a shake of the given duration and magnitude, and on Metal
 * devices also a vertex blast at this transform.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour
{
	public float duration = 2.0f;
	public float magnitude = 2.0f;

	void Start()
	{
		if( MonoSingletonAuto<CameraManager>.Instance != null)
		{
			CameraManager.SetShake( duration, magnitude );

			if(MonoSingletonAuto<DeviceSettings>.Instance.IsMetalDevice())
			{
				CameraManager.SetVertexBlast(transform);
			}
		}
	}
}
