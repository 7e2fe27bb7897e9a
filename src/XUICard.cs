/*
 * Card widget: binds to a card object of the UI, fills it from a card's friendly ID, loads its
 * image material and shows previews, counts and highlights.
 */
using System;
using UnityEngine;

public class XUICard
{
	public XUICard()
	{
	}

	public static string GetJigsawCardRarity(string friendlyID, int jigsawPieces, int rarityOffset)
	{
		throw new NotImplementedException();
	}

	public GameObject CreateAndBind()
	{
		throw new NotImplementedException();
	}

	public GameObject CreateRewardCard(Transform parent, string friendlyID, bool large)
	{
		throw new NotImplementedException();
	}

	public void Bind(GameObject cardObject, bool small)
	{
		throw new NotImplementedException();
	}

	public void Populate(string friendlyID)
	{
		throw new NotImplementedException();
	}

	public void Populate(MetaID cardID)
	{
		throw new NotImplementedException();
	}

	public void PopulateBottomText(string text)
	{
		throw new NotImplementedException();
	}

	public void CleanUp()
	{
		throw new NotImplementedException();
	}

	public GameObject GetObject()
	{
		throw new NotImplementedException();
	}

	public UIImage GetUIImage()
	{
		throw new NotImplementedException();
	}

	public void SetActive(bool active)
	{
		throw new NotImplementedException();
	}

	public void SetVisibility(UIElement.VisibilityType visibility)
	{
		throw new NotImplementedException();
	}

	public void ShowCountText(string text)
	{
		throw new NotImplementedException();
	}

	public void OverrideJigsawPieces(int jigsawPieces)
	{
		throw new NotImplementedException();
	}

	public void HideProgressGrid()
	{
		throw new NotImplementedException();
	}

	public void ShowHighlightAnimation()
	{
		throw new NotImplementedException();
	}

	public void EnabledPreviewOnClick()
	{
		throw new NotImplementedException();
	}

	public void EnableClick(Action<UIControl> onClick, bool preview)
	{
		throw new NotImplementedException();
	}

	public void SetAutoLoadMaterial(bool autoLoad)
	{
		throw new NotImplementedException();
	}

	public bool CanLoadMaterial()
	{
		throw new NotImplementedException();
	}

	public void LoadMaterial()
	{
		throw new NotImplementedException();
	}

	public bool GetIsMaterialLoading()
	{
		throw new NotImplementedException();
	}

	public bool GetIsMaterialLoaded()
	{
		throw new NotImplementedException();
	}
}
