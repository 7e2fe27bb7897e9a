/*
 * Input of the NGUI layer; ResetCompatibleRaycast is called after new menu scenes load.
 */
using System;
using UnityEngine;

public class NGUIInputManager : MonoSingleton<NGUIInputManager>
{
	public void ResetCompatibleRaycast()
	{
		throw new NotImplementedException();
	}
}
