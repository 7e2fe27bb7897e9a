using System;
using UnityEngine;

/// <summary>
/// The sniper scope: its camera, zoom, aiming, firing and recoil, and the time after which it
/// leaves by itself.
/// </summary>
public class ScopeCamera : MonoBehaviour
{
	public Camera camera;
	public float autoExitTime;
	public Vector3 vInitialWorldLookAtPosition;

	public void ActivateScopeCamera()
	{
		throw new NotImplementedException();
	}

	public void DeactivateScopeCamera()
	{
		throw new NotImplementedException();
	}

	public bool InZoom()
	{
		throw new NotImplementedException();
	}

	public bool IsReadyToFire()
	{
		throw new NotImplementedException();
	}

	public void AdjustAiming(Vector3 aimPosition)
	{
		throw new NotImplementedException();
	}

	public void Fire()
	{
		throw new NotImplementedException();
	}

	public void SetCameraRecoilAnimations(Animation recoilAnimations)
	{
		throw new NotImplementedException();
	}
}
