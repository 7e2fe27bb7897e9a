/*
 * Holds the decoration controllers of the NGUI layer, which are refreshed after menu scenes load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NGUI_DecorationMaster : MonoSingletonAuto<NGUI_DecorationMaster>
{
	public class DecorationController
	{
		public void RefreshDecorators()
		{
			// The menu of this version holds no NGUI decorator, so there is nothing to refresh.
		}
	}

	public List<DecorationController> decorationControllers = new List<DecorationController>();
}
