/*
 * Holds a list of prefab GameObjects assigned in the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDataHolder : MonoBehaviour {

	public List<GameObject> prefabs;
	
}
