using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// An animated stand-in for the game camera; while one is active the camera follows it.
	/// </summary>
	public class CameraProxy : MonoBehaviour
	{
		public static List<CameraProxy> GlobalActiveList
		{
			get { throw new NotImplementedException(); }
		}

		public static int GlobalProxyListSize()
		{
			throw new NotImplementedException();
		}
	}
}
