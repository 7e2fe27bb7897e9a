using System;
using UnityEngine;

/// <summary>
/// The helicopter boss: moves to its next stage each time one of its crew dies.
/// </summary>
public class HelicopterBoss : MonoBehaviour
{
	public int stage;
	public GameObject[] stageObjects;

	/// <summary>One crew member died: the next stage; only its object is shown.</summary>
	public void IncrementStage()
	{
		stage++;
		for (int i = 0; stageObjects != null && i < stageObjects.Length; i++)
		{
			if (stageObjects[i] != null)
			{
				stageObjects[i].SetActive(i == stage);
			}
		}
	}
}
