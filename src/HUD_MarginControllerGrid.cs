/*
 * Each frame positions MainGO by margin scaled by UIElementTargetScale's rendered size, writing
 * the integer Margin or the float MarginFloat depending on MainGO's margin mode. Flagged sides
 * take the scaled position, with right and bottom negated, and unflagged sides keep their current
 * values.
 */
using UnityEngine;

public class HUD_MarginControllerGrid : MonoBehaviour
{
	public UIElement MainGO;
	public UIGrid UIElementTargetScale;
	public float xoffset;
	public bool useleft;
	public bool useright;
	public bool usetop;
	public bool usebottom;
	// Use this for initialization
	void Start ()
	{
		
	}

	public void SetNewGO(UIElement newGO)
	{
		MainGO = newGO;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(MainGO.MarginMode == UIElement.MarginModes.Int)
		{
			RectOffset origData = new RectOffset();
			origData = MainGO.Margin;
			
			// Width 400 with local x 0.25 and xoffset 10 gives xpos 110, truncated to int in this
			// branch.
			int xpos = (int)(UIElementTargetScale.RenderSize.width	* transform.localPosition.x + xoffset);
			int ypos = (int)(UIElementTargetScale.RenderSize.height	* transform.localPosition.y);
			
			RectOffset newMarginData = new RectOffset();
			if(useleft)
			{
				newMarginData.left = xpos;
			}
			else
			{
				newMarginData.left = origData.left;
			}
			
			if(useright)
			{
				newMarginData.right = -xpos;
			}
			else
			{
				newMarginData.right = origData.right;
			}
			
			if(usetop)
			{
				newMarginData.top = ypos;
			}
			else
			{
				newMarginData.top = origData.top;
			}
			
			if(usebottom)
			{
				newMarginData.bottom = -ypos;
			}
			else
			{
				newMarginData.bottom = origData.bottom;
			}
			
			
			MainGO.Margin = newMarginData;
		}
		else
		{
			Rect origData;
			origData = new Rect();

			// Here positions stay float, so no truncation occurs.
			float xpos = UIElementTargetScale.RenderSize.width	* transform.localPosition.x + xoffset;
			float ypos = UIElementTargetScale.RenderSize.height	* transform.localPosition.y;

			float xMin;
			if(useleft)
			{
				xMin = xpos;
			}
			else
			{
				xMin = MainGO.MarginFloat.left;
			}
			
			float xMax;
			if(useright)
			{
				xMax = -xpos;
			}
			else
			{
				xMax = MainGO.MarginFloat.right;
			}
			
			float yMin;
			if(usetop)
			{
				yMin = ypos;
			}
			else
			{
				yMin = MainGO.MarginFloat.top;
			}
			
			float yMax;
			if(usebottom)
			{
				yMax = -ypos;
			}
			else
			{
				yMax = MainGO.MarginFloat.bottom;
			}

			// MinMaxRect takes xMin, yMin, xMax and yMax, so the left, top, right and bottom
			// values are passed in that order.
			origData = Rect.MinMaxRect(xMin,yMin,xMax,yMax);

			MainGO.MarginFloat = origData;
		}
	}
}
