/*
 * Each frame, copies this transform's local X and/or Y scale onto the assigned UI element's Scale,
 * only for the axes enabled by useX and useY.
 */
using UnityEngine;

public class HUD_ScaleController : MonoBehaviour 
{
	
	public UIElement UIElementComp;
	
	public bool useX = false;
	public bool useY = false;
	
	private void Start()
	{		
	}
	
	public void SetNewElement(UIElement uiElement)
	{
		UIElementComp = uiElement;
	}
	
		
	private void Update() 
	{
		Vector2 current = UIElementComp.Scale;
		
		if(useX)
		{
			current.x = transform.localScale.x;
		}
		
		if(useY)
		{
			current.y = transform.localScale.y;
		}
	
		UIElementComp.Scale = current;
	}

}
