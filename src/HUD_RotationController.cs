/*
 * Copies this transform's local Euler angles onto the assigned UI element's Rotation every frame.
 */
using UnityEngine;

public class HUD_RotationController : MonoBehaviour
{
	
	public UIElement MainGO;
	
	
	private void Start()
	{		
	}
	
	public void SetNewGO(UIElement newGO)
	{
		MainGO = newGO;
	}
	
	
	private void Update() 
	{
		MainGO.Rotation = transform.localEulerAngles;
		
	}
}
