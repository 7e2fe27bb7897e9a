//Handy component that automatically disables other game objects dependant on if the character is left/right handed or nothing.

using UnityEngine;
using System.Collections.Generic;

public class HUD_LeftRightLayoutControl : MonoBehaviour
{
	public List<GameObject> LeftHandActiveList = new List<GameObject>();
	public List<GameObject> RightHandActiveList = new List<GameObject>();

	enum LeftOrRight{unset = -1, left, right};

	LeftOrRight leftOrRightHand = LeftOrRight.unset;


	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		LeftOrRight check = (HUDManager.instance.leftHandOn)? LeftOrRight.left : LeftOrRight.right;
		if(check != leftOrRightHand)
		{
			leftOrRightHand = check;
			UpdateLayout();
		}
	
	}

	void UpdateLayout()
	{
		foreach(GameObject go in LeftHandActiveList)
		{
			go.SetActive( leftOrRightHand == LeftOrRight.left );
		}
		
		foreach(GameObject go in RightHandActiveList)
		{
			go.SetActive( leftOrRightHand == LeftOrRight.right );
		}
	}
}
