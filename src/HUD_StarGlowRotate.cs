/*
 * Spins this object around its local Z axis at RotVal degrees per second.
 */
using UnityEngine;

public sealed class HUD_StarGlowRotate : MonoBehaviour
{
	public float RotVal = 0.0f ;
	
    private void Start()
    {	
    }

    private void Update() 
	{
		transform.Rotate (0, 0, Time.deltaTime * RotVal) ; 
    }
}
