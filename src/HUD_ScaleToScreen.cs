/*
 * At start, scales this object to span the whole screen as seen by the 3DHUDCamera, measured at
 * the depth halfway between the camera's near and far clip planes.
 */
using UnityEngine;

public sealed class HUD_ScaleToScreen : MonoBehaviour
{
	private void Start()
	{	
		Camera cam = null;
        if(null!=GameObject.Find("3DHUDCamera"))
        {
            cam = GameObject.Find("3DHUDCamera").GetComponent<Camera>();
        }
		
		if(cam)
		{
			
			float fDist = (cam.farClipPlane + cam.nearClipPlane)*0.5f;
			
			Vector3 bottomLeft = cam.ScreenToWorldPoint(new Vector3(0.0f, Screen.height, fDist));
			Vector3 topRight = cam.ScreenToWorldPoint(new Vector3(Screen.width, 0.0f, fDist));
			

			Vector2 scale = topRight-bottomLeft;
			transform.localScale = new Vector3(scale.x, scale.y, 1.0f);
		}
	}
	
	private void Update() 
	{
	}

}
