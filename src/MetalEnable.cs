/*
 * Keeps this object active only when the device's Metal check equals enableForMetal.
 */
using UnityEngine;

public sealed class MetalEnable : MonoBehaviour
{
	public bool enableForMetal = false;

	private void Start()
	{
		gameObject.SetActive( MonoSingletonAuto<DeviceSettings>.Instance.IsMetalDevice() == enableForMetal );
	}
}
