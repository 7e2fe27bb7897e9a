using UnityEngine;

//This script sets the border transparency of the object to lerpVal.
public class HUD_FadeBorder : MonoBehaviour
{
	[SerializeField]private float lerpVal;
	public Color LerpCol;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	void OnEnable ()
	{
		
	}
	
	
	
	// Update is called once per frame
	void Update ()
	{
		if(LerpCol.a != lerpVal)
		{
			LerpCol.a = lerpVal;
			GetComponent<UIBorder>().Colour = LerpCol;
		}
	
	}
}
