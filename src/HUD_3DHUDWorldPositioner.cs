using System;
using UnityEngine;

/// <summary>
/// Places a HUD element over a world position, with world and screen offsets.
/// </summary>
public class HUD_3DHUDWorldPositioner : MonoBehaviour
{
	public Vector3 worldTargetPosition;
	public Vector3 worldTargetAdjust;
	public Vector3 screenPosAdjust;

	public void SetWorldTargetPositionAndUpdate(Vector3 position, bool update)
	{
		throw new NotImplementedException();
	}
}
