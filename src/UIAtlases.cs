/*
 * Holds the shared atlases of the menus.
 */
using System;
using UnityEngine;

public class UIAtlases : MonoBehaviour
{
	public UIAtlas atlasLeagueIcons;
	public UIAtlas atlasUIElementsHeist;
	public UIAtlas atlasCartelIcons;

	/// <summary>
	/// Unloads the material of each atlas held.
	/// </summary>
	public void DestroyAtlasMaterials()
	{
		foreach (UIAtlas atlas in new UIAtlas[] { atlasLeagueIcons, atlasUIElementsHeist, atlasCartelIcons })
		{
			if (atlas != null)
			{
				atlas.ForceUnloadMaterial();
			}
		}
	}
}
