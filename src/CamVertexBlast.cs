/*
 * Enables the main camera's CameraVertexPostProcess for a blast effect on Metal devices only.
 * UpdateVertexBlast keeps the component on while its customTime is below 3.5, turns it off
 * afterwards, and returns whether the effect is still running.
 */
using System;
using ZALVATIA;
using UnityEngine;
using Random = ZALVATIA.Rand;

public class CamVertexBlast
{
	public Transform	vertexBlastTransform;
	public Vector2		vertexBlastCenter;
	public CameraVertexPostProcess cvpp;
	
	public void ResetVertexBlast(float duration = 1.0f, float magnitude = 1.0f)
	{
		vertexBlastTransform = null;
	}
	
	public void ActivateVertexBlast(Transform transform = null)
	{
		// Only metal devices for now
		if(DeviceSettings.Instance.IsMetalDevice())
		{
			vertexBlastTransform = transform;
			
			if(Camera.main != null)
			{
				cvpp = Camera.main.GetComponent<CameraVertexPostProcess>();
				if(cvpp != null)
				{
					cvpp.enabled = true;
					// A customTime above 3 restarts the effect from 0; lower values let a running
					// effect continue.
					if(cvpp.customTime > 3)
					{
						cvpp.customTime = 0;
					}
				}
			}
		}
		
	}
	
	public bool UpdateVertexBlast()
	{
		// ResetVertexBlast clears only the transform, so once cvpp is found this check keeps
		// running until customTime reaches 3.5.
		if(cvpp != null)
		{
			
			
			if(cvpp.customTime < 3.5)
			{
				cvpp.enabled = true;
				return true;
			}
			else
			{
				cvpp.enabled = false;
			}
		}
		return false;
	}
}
