using System;
using UnityEngine;

/// <summary>
/// The path of a drive-by section: its length and the camera that follows it.
/// </summary>
public class SectionController : MonoSingleton<SectionController>
{
	public void CalculateTotalDistance(float velocity, float time)
	{
		throw new NotImplementedException();
	}

	public void AttachCamera(Camera camera)
	{
		throw new NotImplementedException();
	}
}
