/*
 * Shared part of the own profile screen (MenuMode_Profile) and another player's profile screen
 * (MenuMode_ProfileExternal): binding the scene, filling the player and cartel panels, the link
 * buttons (cartel, attributes, card collection, income) whose clicks each screen handles, the
 * 3D character and the halo timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses call Bind with their scene before Begin, because Begin uses the cartel panel and
/// cartel button that Bind finds. Begin then calls the virtual InitMenuScene and AddButtonHandlers,
/// and End removes the handlers.
/// </summary>
public abstract class MenuMode_ProfileBase : MenuMode
{
	/// <summary>
	/// A link panel of the profile screen with its notification badge.
	/// </summary>
	protected class LinkPanel
	{
		/// <summary>
		/// Bound in Bind; its handler is installed and removed with the screen's other buttons.
		/// </summary>
		public XUIButton button = new XUIButton();
		public GameObject goNotification;

		/// <summary>
		/// The button and badge are looked up inside the link panel. For name "Income" this finds
		/// "Link: Income", then "Button: Income" and "Notification" within it.
		/// </summary>
		public void Bind(GameObject sceneRoot, string name, Action<UIControl> onClick)
		{
			GameObject goPanel = Helper.FindInChildren(sceneRoot, "Link: " + name);
			button.Bind(Helper.FindInChildren<UIButton>(goPanel, "Button: " + name), onClick, XUIButton.StateType.AnimateBorderColours);
			goNotification = Helper.FindInChildren(goPanel, "Notification");
		}

		public void UpdateNotification(bool state)
		{
			goNotification.SetActive(state);
		}
	}

	/// <summary>
	/// This field is protected, unlike the other link panels, so subclasses can reach it.
	/// </summary>
	protected LinkPanel linkPanelAttributes = new LinkPanel();
	/// <summary>
	/// Set by Populate and read on every Update. While it is null the personal halo stays hidden.
	/// </summary>
	protected ServerTime haloPersonalTime;
	/// <summary>
	/// Set only by PopulateCartel. Until then it is null and the cartel halo stays hidden.
	/// </summary>
	protected ServerTime haloCartelTime;

	private LinkPanel linkPanelCardCollection = new LinkPanel();
	private LinkPanel linkPanelIncome = new LinkPanel();
	private XUIButton buttonCartelAction = new XUIButton();

	private UITextBlock uiTextBlockName;
	private UITextBlock uiTextBlockRank;
	private UIImage uiImageLeague;
	private UITextBlock uiTextBlockAbilityCards;
	private UITextBlock uiTextBlockAccessCards;
	private UITextBlock uiTextBlockPropertyCards;
	private UITextBlock uiTextBlockAttributePoints;
	private UITextBlock uiTextBlockVIPTokens;
	private UITextBlock uiTextBlockTrophies;
	private UITextBlock uiTextBlockHaloPersonal;
	/// <summary>
	/// Keyed by weapon type and filled in Bind for the four types listed there.
	/// </summary>
	private Dictionary<CraftWeaponTypes, UITextBlock> uiTextBlockJigsawPieces = new Dictionary<CraftWeaponTypes, UITextBlock>();
	private Dictionary<CraftWeaponTypes, UITextBlock> uiTextBlockWeapons = new Dictionary<CraftWeaponTypes, UITextBlock>();

	private GameObject goCartelPanel;
	private UITextBlock uiTextBlockCartelName;
	private UITextBlock uiTextBlockCartelRank;
	private UIImage uiImageCartelIcon;
	private UIImage uiImageCartelLeague;
	private UITextBlock uiTextBlockHaloCartel;

	/// <summary>
	/// Body type of the character last shown, or null if none. ReleaseCharacters uses it to release
	/// that character.
	/// </summary>
	private string shownBodyType;

	protected void Bind(string modeScene)
	{
		GameObject sceneRoot = MenuController.GetSceneRootNode(modeScene);

		uiTextBlockName = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: Name");
		uiTextBlockRank = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: Rank");
		uiImageLeague = Helper.FindInChildren<UIImage>(sceneRoot, "Image: League");
		uiTextBlockAbilityCards = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: AbilityCards");
		uiTextBlockAccessCards = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: AccessCards");
		uiTextBlockPropertyCards = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: PropertyCards");
		uiTextBlockAttributePoints = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: AttributePoints");
		uiTextBlockVIPTokens = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: VIPTokens");
		uiTextBlockTrophies = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: Trophies");
		uiTextBlockHaloPersonal = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: HaloPersonal");
		// The enum name completes each element name. For Pistol these are "TextBlock:
		// JigsawPistol" and "TextBlock: WeaponPistol".
		foreach (CraftWeaponTypes weaponType in new CraftWeaponTypes[] { CraftWeaponTypes.Pistol, CraftWeaponTypes.Rifle, CraftWeaponTypes.Shotgun, CraftWeaponTypes.Automatic })
		{
			uiTextBlockJigsawPieces[weaponType] = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: Jigsaw" + weaponType);
			uiTextBlockWeapons[weaponType] = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: Weapon" + weaponType);
		}

		goCartelPanel = Helper.FindInChildren(sceneRoot, "Panel: Cartel");
		uiTextBlockCartelName = Helper.FindInChildren<UITextBlock>(goCartelPanel, "TextBlock: CartelName");
		uiTextBlockCartelRank = Helper.FindInChildren<UITextBlock>(goCartelPanel, "TextBlock: CartelRank");
		uiImageCartelIcon = Helper.FindInChildren<UIImage>(goCartelPanel, "Image: CartelIcon");
		uiImageCartelLeague = Helper.FindInChildren<UIImage>(goCartelPanel, "Image: CartelLeague");
		uiTextBlockHaloCartel = Helper.FindInChildren<UITextBlock>(goCartelPanel, "TextBlock: HaloCartel");
		// The action button is looked up under the scene root, not the cartel panel, so its
		// visibility is set separately from the panel's.
		buttonCartelAction.Bind(Helper.FindInChildren<UIButton>(sceneRoot, "Button: CartelAction"), OnCartelAction, XUIButton.StateType.AnimateBorderColours);

		linkPanelAttributes.Bind(sceneRoot, "Attributes", OnClickLinkAttributes);
		linkPanelCardCollection.Bind(sceneRoot, "CardCollection", OnClickLinkCardCollection);
		linkPanelIncome.Bind(sceneRoot, "Income", OnClickLinkIncome);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);
		// Both start hidden on each entry. InitMenuScene, called next, can show them again through
		// ShowCartel, PopulateCartel or PopulateCartelForInvite.
		goCartelPanel.SetActive(false);
		buttonCartelAction.GetUIButton().gameObject.SetActive(false);
		InitMenuScene(menuController);
		// Handlers are installed after the scene is filled in.
		AddButtonHandlers();
	}

	public override void Update(MenuController menuController)
	{
		base.Update(menuController);
		// Called every frame, so the halo countdowns tick down and hide once they expire.
		ShowHalo(uiTextBlockHaloPersonal, haloPersonalTime);
		ShowHalo(uiTextBlockHaloCartel, haloCartelTime);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		// Handlers are removed before the base End runs.
		RemoveButtonHandlers();
		base.End(menuController, nextMode);
	}

	/// <summary>
	/// The default hides all three badges. Overrides decide which ones to show.
	/// </summary>
	protected virtual void InitMenuScene(MenuController menuController)
	{
		linkPanelAttributes.UpdateNotification(false);
		linkPanelCardCollection.UpdateNotification(false);
		linkPanelIncome.UpdateNotification(false);
	}

	/// <summary>
	/// Virtual, so a subclass can add its own buttons; RemoveButtonHandlers mirrors it.
	/// </summary>
	protected virtual void AddButtonHandlers()
	{
		buttonCartelAction.InstallEventHandlers();
		linkPanelAttributes.button.InstallEventHandlers();
		linkPanelCardCollection.button.InstallEventHandlers();
		linkPanelIncome.button.InstallEventHandlers();
	}

	protected virtual void RemoveButtonHandlers()
	{
		buttonCartelAction.RemoveEventHandlers();
		linkPanelAttributes.button.RemoveEventHandlers();
		linkPanelCardCollection.button.RemoveEventHandlers();
		linkPanelIncome.button.RemoveEventHandlers();
	}

	protected abstract void OnCartelAction(UIControl uiControl);
	protected abstract void OnClickLinkAttributes(UIControl uiControl);
	protected abstract void OnClickLinkCardCollection(UIControl uiControl);
	protected abstract void OnClickLinkIncome(UIControl uiControl);

	protected void Populate(string name, int rank, int iconLeaguePersonal, int abilityCardCount, int accessCardCount, int propertyCardCount, string attributePointsText, string facebookID, string headXuid, int automaticJigsawPieces, int pistolJigsawPieces, int rifleJigsawPieces, int shotgunJigsawPieces, MetaCard pistolCard, MetaCard rifleCard, MetaCard shotgunCard, MetaCard hqKillerCard, List<MetaCard> cards, int vipTokens, int trophies, ServerTime haloPersonal)
	{
		uiTextBlockName.Text = name;
		uiTextBlockRank.Text = MenuMode_Helpers.GetRankName(rank);
		uiTextBlockRank.FontColour = MenuMode_Helpers.GetRankColor(rank);
		uiImageLeague.AtlasSprite = MenuMode_Helpers.GetPlayerLeagueIconFromIndex_Small(iconLeaguePersonal);
		// Counts are shown as plain decimal numbers.
		uiTextBlockAbilityCards.Text = string.Format("{0}", abilityCardCount);
		uiTextBlockAccessCards.Text = string.Format("{0}", accessCardCount);
		uiTextBlockPropertyCards.Text = string.Format("{0}", propertyCardCount);
		uiTextBlockAttributePoints.Text = attributePointsText;
		uiTextBlockVIPTokens.Text = string.Format("{0}", vipTokens);
		uiTextBlockTrophies.Text = string.Format("{0}", trophies);

		uiTextBlockJigsawPieces[CraftWeaponTypes.Pistol].Text = string.Format("{0}", pistolJigsawPieces);
		uiTextBlockJigsawPieces[CraftWeaponTypes.Rifle].Text = string.Format("{0}", rifleJigsawPieces);
		uiTextBlockJigsawPieces[CraftWeaponTypes.Shotgun].Text = string.Format("{0}", shotgunJigsawPieces);
		uiTextBlockJigsawPieces[CraftWeaponTypes.Automatic].Text = string.Format("{0}", automaticJigsawPieces);

		// Another player's weapons; the own profile passes none.
		ShowWeapon(CraftWeaponTypes.Pistol, pistolCard);
		ShowWeapon(CraftWeaponTypes.Rifle, rifleCard);
		ShowWeapon(CraftWeaponTypes.Shotgun, shotgunCard);
		// The hqKiller card fills the Automatic weapon slot.
		ShowWeapon(CraftWeaponTypes.Automatic, hqKillerCard);

		// Only stored here; Update shows it from the next frame on.
		haloPersonalTime = haloPersonal;
	}

	protected void PopulateCartel(MetaUTF8String cartelName, MetaCartelRank rank, int icon, int iconLeagueCartel, ServerTime haloCartel)
	{
		ShowCartel();
		uiTextBlockCartelName.Text = cartelName.ToString();
		// The message key is "CARTEL_Rank_" followed by the rank value's enum name.
		uiTextBlockCartelRank.Text = TextManager.Msg("CARTEL_Rank_" + rank);
		uiImageCartelIcon.AtlasSprite = MenuMode_Helpers.GetCartelIconFromIndex(icon);
		uiImageCartelLeague.AtlasSprite = MenuMode_Helpers.GetCartelLeagueIconFromIndex_Small(iconLeagueCartel);
		haloCartelTime = haloCartel;
	}

	protected void PopulateCartelForInvite(bool canInvite)
	{
		// Another player with no cartel: the cartel action invites them into the player's own.
		goCartelPanel.SetActive(false);
		// The panel stays hidden, and the action button shows only when an invite is possible.
		buttonCartelAction.GetUIButton().gameObject.SetActive(canInvite);
	}

	protected void ShowCartel()
	{
		goCartelPanel.SetActive(true);
		buttonCartelAction.GetUIButton().gameObject.SetActive(true);
	}

	protected void ShowCharacter(MetaCard bodyCard, CraftCharacterContext context)
	{
		// bodyCard must refer to a CharacterCardDefinition, because the as cast yields null for
		// any other definition and bodyType is read from it next.
		CharacterCardDefinition bodyDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(bodyCard.externalID) as CharacterCardDefinition;
		CharacterManager.CraftCharacter craftCharacter = MonoSingletonAuto<PlayerManager>.Instance.CraftingCharacter(context, bodyDef.bodyType);
		craftCharacter.UpdateFromCards(new MetaCard[] { bodyCard });
		// Loading runs as a coroutine on the MenuController singleton.
		MonoSingleton<MenuController>.Instance.StartCoroutine(ShowCharacter_Async(craftCharacter, context));
	}

	protected void ShowCharacter(string bodyType, int[] partExternalIDs, CraftCharacterContext context)
	{
		CharacterManager.CraftCharacter craftCharacter = MonoSingletonAuto<PlayerManager>.Instance.CraftingCharacter(context, bodyType);
		// Here the look comes from part external ids rather than from a body card.
		craftCharacter.UpdateFromParts(partExternalIDs);
		MonoSingleton<MenuController>.Instance.StartCoroutine(ShowCharacter_Async(craftCharacter, context));
	}

	protected void ReleaseCharacters(CraftCharacterContext context)
	{
		// Only a shown character is released. Setting the field to null makes a second call do
		// nothing.
		if (shownBodyType != null)
		{
			MonoSingletonAuto<PlayerManager>.Instance.ReleaseCraftCharacter(context, shownBodyType);
			shownBodyType = null;
		}
	}

	private IEnumerator ShowCharacter_Async(CharacterManager.CraftCharacter craftCharacter, CraftCharacterContext context)
	{
		// The coroutine runs up to its first yield when started, so shownBodyType is set at once,
		// before loading finishes.
		shownBodyType = craftCharacter.bodyType;
		bool shown = false;
		// The load callback sets shown, and the loop below yields one frame at a time until it
		// does.
		MonoSingletonAuto<PlayerManager>.Instance.LoadAndCreateCraftCharacterProps(context, MonoSingletonAuto<PlayerManager>.Instance.UIPlayerRoot(context, craftCharacter.bodyType), craftCharacter.bodyType, true, () => shown = true);
		while (!shown)
		{
			yield return null;
		}
	}

	private void ShowWeapon(CraftWeaponTypes weaponType, MetaCard weaponCard)
	{
		// A null card leaves the weapon's text empty.
		uiTextBlockWeapons[weaponType].Text = (weaponCard == null) ? string.Empty : MonoSingletonAuto<CardDefinitionManager>.Instance.CardTitleText(MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(weaponCard.externalID));
	}

	private static void ShowHalo(UITextBlock uiTextBlockHalo, ServerTime halo)
	{
		// A halo shows the time it has left while it is in the future.
		bool active = halo != null && halo.IsInTheFuture();
		// A null or past halo hides its text. A halo 90 seconds ahead shows FormatTime of that
		// remaining span.
		uiTextBlockHalo.gameObject.SetActive(active);
		if (active)
		{
			uiTextBlockHalo.Text = MenuMode_Helpers.FormatTime(halo.SpanToServer());
		}
	}
}
