/*
 * Card widget: binds to a card object of the UI, fills it from a card's friendly ID, loads its
 * image material and shows previews, counts and highlights.
 */
using System;
using UnityEngine;

/// <summary>
/// Bind attaches a card object and looks up its parts; Populate then fills them and, unless
/// auto-loading is turned off, starts loading the image material, which arrives in MaterialLoaded.
/// The materialLoading and materialLoaded flags track that load, so CleanUp releases the material
/// only when one was asked for.
/// </summary>
public class XUICard
{
	private GameObject cardObject;
	private bool small;
	private UIImage uiImageCard;
	private UITextBlock uiTextBlockName;
	private UITextBlock uiTextBlockRarity;
	private UITextBlock uiTextBlockLevel;
	private UITextBlock uiTextBlockCount;
	private UITextBlock uiTextBlockBottom;
	private UIElement uiElementProgress;
	private XUIProgressBar progressBar = new XUIProgressBar();
	private string friendlyID = string.Empty;
	private string materialPath = string.Empty;
	private bool autoLoadMaterial = true;
	private bool materialLoading;
	private bool materialLoaded;
	/// <summary>
	/// -1 means the piece count comes from the profile; any other value is used, as an absolute
	/// value, for the progress bar and is passed to the preview dialog.
	/// </summary>
	private int overrideJigsawPieces = -1;

	public XUICard()
	{
	}

	/// <summary>
	/// The rarity (a CardRarity name) of the base weapon that this many jigsaw pieces of the weapon
	/// part card make, moved by rarityOffset.
	/// </summary>
	public static string GetJigsawCardRarity(string friendlyID, int jigsawPieces, int rarityOffset)
	{
		CardDefinitionManager definitions = MonoSingletonAuto<CardDefinitionManager>.Instance;
		WeaponBasePartCardDefinition partDef = definitions.CardDefinitionFromFriendlyID(friendlyID) as WeaponBasePartCardDefinition;
		// The base weapon definition is found by the part's type with "Base" appended.
		WeaponBaseCardDefinition weaponDef = definitions.CardDefinitionFromFriendlyIDType(partDef.type + "Base", typeof(WeaponBaseCardDefinition)) as WeaponBaseCardDefinition;
		int rarity = 0;
		// The rarity is one more than the last index whose threshold the pieces reach: with
		// thresholds 5, 10, 20 and 12 pieces, indices 0 and 1 match and rarity is 2, and an offset
		// of 1 makes it 3 before clamping into Common to Legendary.
		for (int p = 0; p < weaponDef.partsPerRarity.Length; p++)
		{
			if (weaponDef.partsPerRarity[p] <= jigsawPieces)
			{
				rarity = p + 1;
			}
		}
		rarity = Mathf.Clamp(rarity + rarityOffset, (int)CardRarity.Common, (int)CardRarity.Legendary);
		return ((CardRarity)rarity).ToString();
	}

	public GameObject CreateAndBind()
	{
		GameObject newCard = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabSmallRewardCard);
		// The prefab is a small reward card, so it binds as small.
		Bind(newCard, true);
		return newCard;
	}

	public GameObject CreateRewardCard(Transform parent, string friendlyID, bool large)
	{
		UIPrefabContainer prefabs = MonoSingleton<MenuController>.Instance.uiPrefabs;
		GameObject prefab = large ? prefabs.prefabRewardCard : prefabs.prefabSmallRewardCard;
		// Weapon part cards always use the jigsaw prefab, whatever large says. The new card is not
		// bound; callers call Bind themselves.
		if (MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(friendlyID) is WeaponBasePartCardDefinition)
		{
			prefab = prefabs.prefabRewardCardJigsaw;
		}
		GameObject newCard = UnityEngine.Object.Instantiate(prefab);
		newCard.transform.parent = parent;
		// Besides the transform parenting, the card is added to the parent's UI element when the
		// parent has one.
		UIElement parentElement = parent.GetComponent<UIElement>();
		if (parentElement != null)
		{
			parentElement.AddChild(newCard.GetComponent<UIElement>());
		}
		return newCard;
	}

	public void Bind(GameObject cardObject, bool small)
	{
		this.cardObject = cardObject;
		this.small = small;
		// Parts are found by exact child names; a missing one stays null and SetText or the
		// progress checks skip it.
		uiImageCard = Helper.FindInChildren<UIImage>(cardObject, "Image:Card");
		uiTextBlockName = Helper.FindInChildren<UITextBlock>(cardObject, "TextBlock: Name");
		uiTextBlockRarity = Helper.FindInChildren<UITextBlock>(cardObject, "TextBlock: Rarity");
		uiTextBlockLevel = Helper.FindInChildren<UITextBlock>(cardObject, "TextBlock: Level");
		uiTextBlockCount = Helper.FindInChildren<UITextBlock>(cardObject, "TextBlock: Count");
		uiTextBlockBottom = Helper.FindInChildren<UITextBlock>(cardObject, "TextBlock: Bottom");
		uiElementProgress = Helper.FindInChildren<UIElement>(cardObject, "Grid: Progress");
		if (uiElementProgress != null)
		{
			progressBar.Bind(uiElementProgress);
		}
	}

	// Offer items pass "friendlyID:id:amount"; the card is the part before the first ':'.
	public void Populate(string friendlyID)
	{
		// Must run before materialPath is replaced, since CleanUp releases the previous card's
		// material by that path.
		CleanUp();
		CardDefinitionManager definitions = MonoSingletonAuto<CardDefinitionManager>.Instance;
		// For "abc:12:3" the card is "abc"; a string without ':' is used whole.
		this.friendlyID = friendlyID.Split(':')[0];
		CardDefinition def = definitions.CardDefinitionFromFriendlyID(this.friendlyID);
		// No definition leaves the path empty, so CanLoadMaterial is false and no load starts.
		materialPath = (def != null) ? definitions.RequestCardImageMaterialPath(this.friendlyID, small ? CardDefinitionManager.CardGFXType.Small : CardDefinitionManager.CardGFXType.Large) : string.Empty;
		SetText(uiTextBlockName, (def != null) ? definitions.CardTitleText(this.friendlyID) : string.Empty);
		SetText(uiTextBlockRarity, (def != null) ? TextManager.Msg("RARITY_" + def.rarity) : string.Empty);
		AbilityCardDefinition abilityDef = def as AbilityCardDefinition;
		SetText(uiTextBlockLevel, (abilityDef != null) ? abilityDef.level.ToString() : string.Empty);
		SetText(uiTextBlockCount, string.Empty);
		SetText(uiTextBlockBottom, string.Empty);

		// A weapon part card shows how far its pieces are towards the next rarity of the weapon
		WeaponBasePartCardDefinition partDef = def as WeaponBasePartCardDefinition;
		if (uiElementProgress != null)
		{
			uiElementProgress.Visibility = (partDef != null) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed;
			if (partDef != null)
			{
				ProfileManager profile = MonoSingletonAuto<ProfileManager>.Instance;
				int pieces = (overrideJigsawPieces != -1) ? Mathf.Abs(overrideJigsawPieces) : profile.GetJigsawPiecesForType(partDef.type);
				int nextRarity;
				int currLevelNeeded;
				// The bar spans 0 to needed and shows the pieces beyond currLevelNeeded: with
				// needed 10, pieces 14 and currLevelNeeded 10 it shows 4 of 10, 40%. When needed
				// is 0 the value is 0.
				int needed = profile.GetNeededForNextBaseWeapon(pieces, partDef.type, out nextRarity, out currLevelNeeded);
				progressBar.SetRange(0f, needed);
				progressBar.SetValue((needed > 0) ? pieces - currLevelNeeded : 0f);
				progressBar.Update();
			}
		}
		if (autoLoadMaterial)
		{
			LoadMaterial();
		}
	}

	public void Populate(MetaID cardID)
	{
		Populate(MonoSingletonAuto<CardDefinitionManager>.Instance.InternalIDToFriendlyID(cardID));
		MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.FindCard(cardID);
		// The count shows only above one and is capped at x99.
		if (card != null && card.GetValue() > 1)
		{
			ShowCountText(string.Format("x{0}", Mathf.Min(99, card.GetValue())));
		}
	}

	public void PopulateBottomText(string text)
	{
		SetText(uiTextBlockBottom, text);
	}

	// Releases the card's image material; the card keeps what it shows and can load it again.
	public void CleanUp()
	{
		// Resetting both flags also makes MaterialLoaded ignore a load still in flight.
		if (materialLoading || materialLoaded)
		{
			MonoSingletonAuto<CardMaterialManager>.Instance.RemoveAsset(materialPath);
		}
		materialLoading = false;
		materialLoaded = false;
	}

	public GameObject GetObject()
	{
		return cardObject;
	}

	public UIImage GetUIImage()
	{
		return uiImageCard;
	}

	public void SetActive(bool active)
	{
		cardObject.SetActive(active);
	}

	public void SetVisibility(UIElement.VisibilityType visibility)
	{
		cardObject.GetComponent<UIElement>().Visibility = visibility;
	}

	public void ShowCountText(string text)
	{
		SetText(uiTextBlockCount, text);
	}

	public void OverrideJigsawPieces(int jigsawPieces)
	{
		overrideJigsawPieces = jigsawPieces;
	}

	public void HideProgressGrid()
	{
		if (uiElementProgress != null)
		{
			uiElementProgress.Visibility = UIElement.VisibilityType.Collapsed;
		}
	}

	// Restarts the card's own timeline, if it has one
	public void ShowHighlightAnimation()
	{
		ZALVATIA.TimelineController timeline = Helper.FindInChildren<ZALVATIA.TimelineController>(cardObject);
		if (timeline != null)
		{
			timeline.gameObject.SetActive(true);
			timeline.Time = 0f;
		}
	}

	public void EnabledPreviewOnClick()
	{
		EnableClick(null, true);
	}

	// A click calls onClick and, with preview, shows the card in the full card dialog.
	public void EnableClick(Action<UIControl> onClick, bool preview)
	{
		UIButton button = Helper.FindInChildren<UIButton>(cardObject);
		// Earlier handlers are dropped, so repeated calls do not stack. The card must contain a
		// UIButton.
		button.ResetAllEvents();
		if (onClick != null)
		{
			button.onReleaseEvent += onClick;
		}
		if (preview)
		{
			button.onReleaseEvent += OnClickPreview;
		}
	}

	private void OnClickPreview(UIControl control)
	{
		ModalFullCardDialog[] dialogs = Resources.FindObjectsOfTypeAll<ModalFullCardDialog>();
		// The first dialog found, inactive ones included, opens only if its camera could be set
		// for the current menu scene.
		if (dialogs.Length > 0 && dialogs[0].SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
		{
			dialogs[0].InvokeDialog(friendlyID, overrideJigsawPieces);
		}
	}

	public void SetAutoLoadMaterial(bool autoLoad)
	{
		autoLoadMaterial = autoLoad;
	}

	public bool CanLoadMaterial()
	{
		return materialPath != string.Empty;
	}

	public void LoadMaterial()
	{
		// A second request while loading or loaded does nothing.
		if (!CanLoadMaterial() || materialLoading || materialLoaded)
		{
			return;
		}
		materialLoading = true;
		if (!MonoSingletonAuto<CardMaterialManager>.Instance.LoadAsset(materialPath, MaterialLoaded, small ? CardDefinitionManager.CardGFXType.Small : CardDefinitionManager.CardGFXType.Large))
		{
			// A refused request clears the flag so a later call can try again.
			materialLoading = false;
		}
	}

	public bool GetIsMaterialLoading()
	{
		return materialLoading;
	}

	public bool GetIsMaterialLoaded()
	{
		return materialLoaded;
	}

	private void MaterialLoaded(AssetRef aref)
	{
		// Cleaned up since the load was asked for
		if (!materialLoading || !string.Equals(aref.AssetPath, materialPath, StringComparison.OrdinalIgnoreCase))
		{
			return;
		}
		// Reached only for the current request; a callback whose path differs, compared
		// case-insensitively, as after Populate with another card, returned above.
		materialLoading = false;
		CardMaterialManager materials = MonoSingletonAuto<CardMaterialManager>.Instance;
		if (aref.Asset == null)
		{
			// A failed load is unloaded and the manager's loading flag for the path cleared; the
			// card keeps no material.
			materials.UnLoadAsset(aref.AssetPath);
			materials.ClearLoadingFlag(aref.AssetPath);
			return;
		}
		// When AddAsset refuses the path the asset is unloaded and materialLoaded stays false.
		if (materials.AddAsset(aref.AssetPath))
		{
			materialLoaded = true;
			if (uiImageCard != null)
			{
				uiImageCard.ImageMaterial = aref.Asset as Material;
				uiImageCard.Type = UIImage.ImageType.Material;
			}
			// The whole card object is made visible once the material is in.
			SetVisibility(UIElement.VisibilityType.Visible);
		}
		else
		{
			materials.UnLoadAsset(aref.AssetPath);
		}
	}

	private static void SetText(UITextBlock textBlock, string text)
	{
		if (textBlock != null)
		{
			textBlock.Text = text;
			// An empty text collapses the block.
			textBlock.Visibility = (text != string.Empty) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed;
		}
	}
}
