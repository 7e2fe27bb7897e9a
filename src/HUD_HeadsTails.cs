using UnityEngine;

public class HUD_HeadsTails : MonoBehaviour
{

	public bool Tails;
	private bool flipped;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Tails && !flipped)
		{
			transform.Rotate(new Vector3(0,180.0f,0));
			flipped = true;
		}
	
	}
}
