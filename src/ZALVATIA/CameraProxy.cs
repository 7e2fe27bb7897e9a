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
		private static List<CameraProxy> globalActiveList = new List<CameraProxy>();

		public static List<CameraProxy> GlobalActiveList
		{
			get { return globalActiveList; }
		}

		public static int GlobalProxyListSize()
		{
			return globalActiveList.Count;
		}

		void OnEnable()
		{
			globalActiveList.Add(this);
		}

		void OnDisable()
		{
			globalActiveList.Remove(this);
		}
	}
}
