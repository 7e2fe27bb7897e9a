using UnityEngine;

public class HUD_GridActive : MonoBehaviour {

	public UIGrid GridObj;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		bool active = transform.localScale.z > 0.05f;
		if(GridObj)
			GridObj.gameObject.SetActive(active);
	}
}
