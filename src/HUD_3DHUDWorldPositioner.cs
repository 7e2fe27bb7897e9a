using System;
using UnityEngine;

/// <summary>
/// Places a HUD element over a world position, with world and screen offsets: each frame it
/// sits where the main camera shows the target, in pixels from the screen centre.
/// </summary>
public class HUD_3DHUDWorldPositioner : MonoBehaviour
{
	public Vector3 worldTargetPosition;
	public Vector3 worldTargetAdjust;
	public Vector3 screenPosAdjust;

	public void SetWorldTargetPositionAndUpdate(Vector3 position, bool update)
	{
		worldTargetPosition = position;
		if (update)
		{
			UpdatePosition();
		}
	}

	public void LateUpdate()
	{
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return;
		}
		Vector3 screenPoint = camera.WorldToScreenPoint(worldTargetPosition + worldTargetAdjust);
		screenPoint.x -= 0.5f * Screen.width;
		screenPoint.y -= 0.5f * Screen.height;
		screenPoint.z = transform.localPosition.z;
		transform.localPosition = screenPoint + screenPosAdjust;
	}
}
