/*
 * Wraps the Adjust attribution SDK; Init starts it at boot.
 */
using System;
using UnityEngine;

public class ZALVATIAAdjustManager : MonoSingletonAuto<ZALVATIAAdjustManager>
{
	public void Init()
	{
		throw new NotImplementedException();
	}
}
