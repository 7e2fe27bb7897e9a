/*
 * Each frame rewrites MainGO's margin from this transform's local position scaled by screen size,
 * applying the position only to the sides whose flags are set and copying the other sides
 * unchanged.
 */
using UnityEngine;

public sealed class HUD_MarginController : MonoBehaviour
{
	public UIElement MainGO;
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
		RectOffset origData = new RectOffset();
		origData = MainGO.Margin;

		// Values truncate to int; if Screen.width over AdjustForDefinition(1f) is 1000 with local
		// x 0.1 and xoffset 5, xpos is 105, so left becomes 105 and right -105.
		int xpos = (int)(Screen.width / UIUtility.AdjustForDefinition(1f) * transform.localPosition.x + xoffset);
		int ypos = (int)(Screen.height / UIUtility.AdjustForDefinition(1f) * transform.localPosition.y);
		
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
}
