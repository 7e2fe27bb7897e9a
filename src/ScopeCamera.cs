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

	public float zoomFieldOfView;
	public float zoomTime;

	private bool active;
	private float zoom;
	private float normalFieldOfView;
	private Quaternion baseRotation;
	private Animation recoil;

	/// <summary>Shows the scope camera looking at the initial aim point and starts zooming in.</summary>
	public void ActivateScopeCamera()
	{
		active = true;
		if (!camera.enabled)
		{
			normalFieldOfView = camera.fieldOfView;
		}
		camera.enabled = true;
		camera.transform.LookAt(vInitialWorldLookAtPosition);
		baseRotation = camera.transform.rotation;
	}

	public void DeactivateScopeCamera()
	{
		active = false;
	}

	/// <summary>True while the scope is zoomed in, or still zooming in or out.</summary>
	public bool InZoom()
	{
		return active || zoom > 0f;
	}

	public bool IsReadyToFire()
	{
		return active && zoom >= 1f;
	}

	/// <summary>Turns the scope from the initial aim by the touch offset from the screen centre
	/// (a fraction of the screen), in fields of view.</summary>
	public void AdjustAiming(Vector3 aimPosition)
	{
		camera.transform.rotation = baseRotation * Quaternion.Euler(-aimPosition.y * camera.fieldOfView, aimPosition.x * camera.fieldOfView * camera.aspect, 0f);
	}

	public void Fire()
	{
		if (recoil != null)
		{
			recoil.Play();
		}
	}

	public void SetCameraRecoilAnimations(Animation recoilAnimations)
	{
		recoil = recoilAnimations;
	}

	private void Update()
	{
		if (!camera.enabled)
		{
			return;
		}
		float target = active ? 1f : 0f;
		zoom = zoomTime > 0f ? Mathf.MoveTowards(zoom, target, Time.deltaTime / zoomTime) : target;
		if (zoomFieldOfView > 0f)
		{
			camera.fieldOfView = Mathf.Lerp(normalFieldOfView, zoomFieldOfView, zoom);
		}
		if (zoom <= 0f && !active)
		{
			camera.enabled = false;
		}
	}
}
