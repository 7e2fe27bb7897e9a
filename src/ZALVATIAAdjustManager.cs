/*
 * Wraps the Adjust attribution SDK; Init starts it at boot.
 */
using System;
using UnityEngine;

public class ZALVATIAAdjustManager : MonoSingletonAuto<ZALVATIAAdjustManager>
{
	/// <summary>
	/// No Adjust SDK ships with this build, so there is no attribution to start.
	/// </summary>
	public void Init()
	{
	}
}
