/*
 * Each frame sets this object's local x and y scale to FitToThisGO's renderer size divided by
 * BoundsGO's, leaving z unchanged.
 */
using UnityEngine;

public sealed class HUD_FitToText : MonoBehaviour
{
	public GameObject FitToThisGO;
	public GameObject BoundsGO;
	Vector3 BckScale;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		Bounds TextSize = BoundsGO.GetComponent<Renderer>().bounds;
		BckScale = new Vector3(0,0,0);
		BckScale.x = TextSize.max.x -TextSize.min.x ;
		BckScale.y = TextSize.max.y -TextSize.min.y ;

		Bounds BoxSize = FitToThisGO.GetComponent<Renderer>().bounds;
		Vector3 scale = transform.localScale;
		scale.x = BoxSize.max.x-BoxSize.min.x ;
		scale.y = BoxSize.max.y-BoxSize.min.y ;

		// Zero width or height in BoundsGO collapses both axes to 0; otherwise a box of 4×2 over
		// text of 2×1 gives a scale of 2×2.
		if(BckScale.x != 0 && BckScale.y != 0)
		{
			scale.x = scale.x / BckScale.x;
			scale.y = scale.y / BckScale.y;
		}
		else
		{
			scale.x = 0;
			scale.y = 0;
		}
		transform.localScale = scale;
	}
}
