using UnityEngine;

public class HUD_HeadsTails : MonoBehaviour
{

	public bool Tails;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Tails)
		{
			transform.Rotate(new Vector3(0,180.0f,0));
		}
	
	}
}
