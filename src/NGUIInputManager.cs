/*
 * Input of the NGUI layer; ResetCompatibleRaycast is called after new menu scenes load.
 */
using System;
using UnityEngine;

public class NGUIInputManager : MonoSingleton<NGUIInputManager>
{
	public void ResetCompatibleRaycast()
	{
		// The menu of this version holds no NGUI camera, so no raycast is cached to reset.
	}
}
