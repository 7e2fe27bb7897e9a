/*
 * Once MapCamera and GoEffectRoot are set, pins this object each frame over the root's on-screen
 * position, in pixels measured from the screen centre, with rotation and scale reset.
 */
using UnityEngine;

public class WorldToUISpace : MonoBehaviour
{
	private Camera mapCamera;
	private GameObject goEffectRoot;

	public Camera MapCamera
	{
		get{ return mapCamera; }
		set{ mapCamera = value; }
	}

	public GameObject GoEffectRoot
	{
		get{ return goEffectRoot; }
		set{ goEffectRoot = value; }
	}


	void Update ()
	{
		if(mapCamera !=null && goEffectRoot != null)
		{
			Vector3 worldPoint = mapCamera.WorldToScreenPoint( goEffectRoot.transform.position );
		
			// Moves the origin from the bottom-left corner to the centre: on a 1920x1080 screen,
			// pixel (1440, 270) becomes (480, -270).
			worldPoint.x -= 0.5f * Screen.width;
			worldPoint.y -= 0.5f * Screen.height;
			
			transform.localPosition = worldPoint;
			transform.localEulerAngles = Vector3.zero;
			transform.localScale = Vector3.one;
		}
	}
}
