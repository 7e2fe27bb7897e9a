/*
 * Plain event payload holding two settable ints, a level and a target level.
 */
using System;

using UnityEngine;

public class LevelUpEventArgs : EventArgs
{
	public LevelUpEventArgs()
	{
	}
	
	public int Level { get; set; }
	public int TargetLevel { get; set; }
}
