using System;
using UnityEngine;

/// <summary>
/// The helicopter boss: moves to its next stage each time one of its crew dies.
/// </summary>
public class HelicopterBoss : MonoBehaviour
{
	public void IncrementStage()
	{
		throw new NotImplementedException();
	}
}
