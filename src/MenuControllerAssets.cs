/*
 * Singleton holding UI prefab, atlas, font and material containers, each null until assigned.
 */
using UnityEngine;

public class MenuControllerAssets : MonoSingleton<MenuControllerAssets>
{
	public UIPrefabContainer uiPrefabs = null;
	public UIAtlases uiAtlases = null;
	public UIFontContainer uiFonts = null;
	public UIMaterialContainer uiMaterials = null;
}
