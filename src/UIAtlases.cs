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

	public void DestroyAtlasMaterials()
	{
		throw new NotImplementedException();
	}
}
