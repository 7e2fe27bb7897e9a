using System;
using UnityEngine;

/// <summary>
/// The path of a drive-by section: its length and the camera that follows it.
/// </summary>
public class SectionController : MonoSingleton<SectionController>
{
	private float totalDistance;
	private Camera attachedCamera;

	/// <summary>The length of road the section covers: a vehicle at this velocity for this time.</summary>
	public void CalculateTotalDistance(float velocity, float time)
	{
		totalDistance = velocity * time;
	}

	public void AttachCamera(Camera camera)
	{
		attachedCamera = camera;
	}
}
