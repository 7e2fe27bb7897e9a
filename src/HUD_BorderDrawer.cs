using UnityEngine;

/// <summary>
/// Draws the border of a HUD button from a sprite of the HUD atlas.
/// </summary>
public class HUD_BorderDrawer : MonoBehaviour
{
	public string AtlasSprite;
}
