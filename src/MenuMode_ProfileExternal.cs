/*
 * Drives the menu mode that shows another player's profile from a peeked snapshot instead of the
 * local profile. ShowProfileForPlayer requests the peek and stores the player ID and the optional
 * visible XP and trophies in static fields. Only then does it transition to this mode, so
 * InitMenuScene can read them. InitMenuScene derives counts from the snapshot's card list by
 * summing card values per external ID, finds the head part and weapon base cards, and fills the
 * base panels, level bar, cartel panel and 3D character. The cartel, attributes and card
 * collection links all act on the same snapshot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public sealed class MenuMode_ProfileExternal : MenuMode_ProfileBase
{
	/// <summary>
	/// Set by ShowProfileForPlayer before the transition, and later used as the invite target in
	/// OnCartelAction.
	/// </summary>
	static MetaID playerID;
	MetaProfilePeek profile;
	/// <summary>
	/// Copy of the peeked profile's cards; every count and lookup in this mode reads from it.
	/// </summary>
	List<MetaCard> profileCardList = new List<MetaCard>();

	public static readonly string modeScene = "MenuScene_ProfileExternal";

	UIImage uiImageLevelBar;
	UITextBlock uiTextBlockLevel;

	/// <summary>
	/// A value above zero overrides the XP or trophy count derived from cards. -1 is the default,
	/// meaning no value was supplied.
	/// </summary>
	static int playerVisibleXP = -1;
	static int playerVisibleTrophies = -1;

	public static void ShowProfileForPlayer(MetaID playerID)
	{
		// Passes -1 for both values, so the counts come from the profile's cards.
		ShowProfileForPlayer(playerID, -1, -1);
	}

	public static void ShowProfileForPlayer(MetaID playerID, int playerVisibleXP, int playerVisibleTrophies)
	{
		// The wait dialog stays up until the peek request answers. On success the statics are set
		// before TransitionToMode, so this mode's InitMenuScene sees them. On failure the error
		// handler takes over.
		UIHelper.ShowServerWaitDialog();

		MonoSingletonAuto<ProfileManager>.Instance.RequestPeekProfile(playerID, delegate(bool errorOccurred)
		{
			if (errorOccurred == false)
			{
				UIHelper.DismissServerWaitDialog();

				MenuMode_ProfileExternal.playerID = playerID;
				MenuMode_ProfileExternal.playerVisibleXP = playerVisibleXP;
				MenuMode_ProfileExternal.playerVisibleTrophies = playerVisibleTrophies;
				MenuController.TransitionToMode(MenuController.MenuModes.profileExternal, playerID, playerVisibleXP, playerVisibleTrophies);
			}
			else
			{
				ServerErrorHandler.ProcessServerError();
			}
		});
	}
	
	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);
		
		Bind(modeScene);
		
		GameObject objectScene = MenuController.GetSceneRootNode(modeScene);

		MonoSingletonAuto<PlayerManager>.Instance.CreateUIPlayers(
			CraftCharacterContext.ProfileExternal,
			MonoSingleton<MenuController>.Instance.uiPrefabs.prefabUIPlayer,
			Helper.FindInChildren(objectScene, "3DScene"));

		uiImageLevelBar = Helper.FindInChildren<UIImage>(objectScene, "Image: LevelBar");
		uiTextBlockLevel = Helper.FindInChildren<UITextBlock>(objectScene, "TextBlock: Level");
	}
	
	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		// The bottom strip is disabled while this mode is active and re-enabled in End.
		ModalBottomStripDialog.Disable();

		MenuController.ForceUIRootUpdate(modeScene);
	}
	
	public override void End(MenuController menuController, int nextMode)
	{		
		base.End(menuController, nextMode);

		ModalBottomStripDialog.Enable();

		ReleaseCharacters(CraftCharacterContext.ProfileExternal);
	}
	
	protected override void InitMenuScene(MenuController menuController)
	{
		base.InitMenuScene(menuController);

		MenuController.DisableAllCameras();
		
		Camera menuSceneCamera = MenuController.GetSceneCamera(modeScene);
		menuSceneCamera.GetComponent<Camera>().enabled = true;

		MenuController.SetUIRootCamera(modeScene);
		
		// The list is rebuilt from the peek each time. When the peek has no cards it stays empty,
		// and every count is 0.
		profile = MonoSingletonAuto<ProfileManager>.Instance.ProfilePeek;
		profileCardList.Clear();

		if (profile.Cards != null)
		{
			profileCardList = new List<MetaCard>(profile.Cards);
		}

		// Get Player XP / Level and update the attributes bar
		int playerXP = (playerVisibleXP > 0) ? playerVisibleXP : GetCommodityCount("commodityXP");
		// XP, above, and trophies here use the supplied value only when it is above zero, so both
		// -1 and 0 fall back to the card sum. For example, a supplied 1200 is used as is, while -1
		// sums the values of all commodityXP cards.
		int trophyCount = (playerVisibleTrophies > 0) ? playerVisibleTrophies : GetCommodityCount("commodityTrophy");
		// Level is derived from the chosen XP, so a supplied visible XP also drives the rank and
		// the level bar.
		int playerLevel = PlayerPromotionData.GetLevel(playerXP);

		// These counts are looked up by external ID directly rather than by friendly ID.
		int autoJigsawPieces = GetCommodityCount(4003);
		int pistolJigsawPieces = GetCommodityCount(4000);
		int rifleJigsawPieces = GetCommodityCount(4002);
		int shotgunJigsawPieces = GetCommodityCount(4001);
		int vipJigsawPieces = GetCommodityCount(18012);
		
		// Both halo times come straight from the snapshot.
		haloPersonalTime = profile.HaloPersonal;
		haloCartelTime = profile.HaloCartel;
		
		///// Attributes

		int attributeCount =
			GetCommodityCount("commodityAttributeArmour") +
			GetCommodityCount("commodityAttributeAttack") +
			GetCommodityCount("commodityAttributeBusiness") +
			GetCommodityCount("commodityAttributeHealth") +
			GetCommodityCount("commodityAttributeRecovery");

		string headXUID = string.Empty;

		// Pre-seeding each weapon type with null keeps the indexing in the Populate call from
		// throwing when the profile has no base card of that type.
		MetaCard firstPartBodyCard = null;
		Dictionary<int, MetaCard> pweaponCards = new Dictionary<int, MetaCard>();
		pweaponCards[(int)CraftWeaponTypes.Pistol] = null;
		pweaponCards[(int)CraftWeaponTypes.Rifle] = null;
		pweaponCards[(int)CraftWeaponTypes.Shotgun] = null;
		pweaponCards[(int)CraftWeaponTypes.Automatic] = null;
		for (int i = 0; i< profileCardList.Count; i++)
		{
			// For the body card, the first Data entry is read as the head card's ID. The head
			// friendly ID is taken only if that card is present and its definition's bodyPart is
			// Head.
			if (profileCardList[i].InternalID == profile.BodyID)
			{
				firstPartBodyCard = profileCardList[i];
				
				MetaID tempHeadGUID = (MetaID)firstPartBodyCard.Data[0];
				for (int j= 0; j< profileCardList.Count; j++)
				{
					if (profileCardList[j].InternalID == tempHeadGUID)
					{
						MetaCard tempHeadCard = profileCardList[j];
						CharacterPartCardDefinition tempWeaponDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(tempHeadCard.externalID) as CharacterPartCardDefinition;
						if (tempWeaponDef != null && tempWeaponDef.bodyPart == "Head")
						{
							headXUID = tempWeaponDef.friendlyID;
						}
						break;
					}
				}
			}
			else if (profileCardList[i].IsWeaponBaseCard())
			{
				// A weapon base card's type is parsed from its friendly ID. For example,
				// PistolBase ends with Base, its prefix Pistol is looked up in CraftWeaponTypes,
				// and the card is stored under that value. A zero index or a negative enum result
				// skips the card, and a later card of the same type replaces an earlier one.
				string cardFriendlyID = MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(profileCardList[i].externalID);
				if (cardFriendlyID.EndsWith("Base"))
				{
					int weaponEndIdx = cardFriendlyID.IndexOf("Base");
					if (weaponEndIdx > 0)
					{
						int weaponType = EnumHelper.EnumIntValue(typeof(CraftWeaponTypes), cardFriendlyID.Substring(0, weaponEndIdx));
						if (weaponType >= 0) pweaponCards[weaponType] = profileCardList[i];
					}
				}
			}
		}

		string attributePtsText;
		
		// External profiles always use the External messages, with the single form only when the
		// five attribute counts sum to exactly 1.
		if (attributeCount == 1)
		{
			attributePtsText = TextManager.Msg("PROFILE_External_Attributes_Single");
		}
		else
		{
			attributePtsText = TextManager.Msg("PROFILE_External_Attributes").Replace("<VALUE>", attributeCount.ToString());
		}
		
		///// Populate

		Populate(
			profile.Name,
			MenuMode_Helpers.GetRank(playerLevel),
			profile.IconLeaguePersonal,
			GetAbilityCardsCount(),
			GetAccessCardsCount(),
			GetPropertyCardsCount(),
			attributePtsText,
			profile.FaceBookID,
			headXUID,
			autoJigsawPieces,
			pistolJigsawPieces,
			rifleJigsawPieces,
			shotgunJigsawPieces,
			pweaponCards[(int)CraftWeaponTypes.Pistol],
			pweaponCards[(int)CraftWeaponTypes.Rifle],
			pweaponCards[(int)CraftWeaponTypes.Shotgun],
			pweaponCards[(int)CraftWeaponTypes.Automatic],
			profileCardList,
			vipJigsawPieces,
			trophyCount,
			profile.HaloPersonal);
		
		// Attribute progress
		float normalisedLevelProgress = PlayerPromotionData.GetNormalisedLevelProgress(playerXP);
		// Progress is clamped to the range 0 to 1 before filling the bar, and the bar is tinted
		// with the rank color for the derived level.
		uiImageLevelBar.FillAmount = Mathf.Clamp01(normalisedLevelProgress);
		uiImageLevelBar.TintColour = MenuMode_Helpers.GetRankColor(MenuMode_Helpers.GetRank(playerLevel));
		uiTextBlockLevel.Text = string.Format("{0}", playerLevel);

		// A player in a cartel shows that cartel. Otherwise, if the viewer belongs to one, the
		// panel offers an invite instead.
		if( profile.CartelUID.Valid() )
		{
			PopulateCartel(profile.CartelName, profile.Rank, profile.Icon, profile.IconLeagueCartel, profile.HaloCartel);
		}
		else if( MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID.Valid() )
		{
			PopulateCartelForInvite(true);
		}

		List<int> listOfCharacterPartExternalIDs = new List<int>();
		// Without a body card no character is shown. This return comes after the panels have
		// already been filled.
		if (firstPartBodyCard == null)
		{
			return;
		}

		// Every part ID in the body card must resolve to a card in the snapshot that has a
		// character part definition. A single miss sets the list to null, and no character is
		// shown.
		foreach (string guidIDString in firstPartBodyCard.Data)
		{
			string localGuidIDString = guidIDString;
			MetaCard partCard = profileCardList.Find(x => x.internalID == (MetaID)localGuidIDString);
			if (partCard == null)
			{
				listOfCharacterPartExternalIDs = null;
				break;
			}
			else
			{
				CharacterPartCardDefinition partDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(partCard.externalID) as CharacterPartCardDefinition;
				if (partDef == null)
				{
					listOfCharacterPartExternalIDs = null;
					break;	
				}
				else
				{
					listOfCharacterPartExternalIDs.Add(partDef.externalID);
				}
			}
		}

		if( listOfCharacterPartExternalIDs != null)
		{
			CharacterCardDefinition bodyDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(firstPartBodyCard.externalID) as CharacterCardDefinition;
			if (bodyDef != null)
			{
				// The body type is passed through ValidateBodyType before the character is built
				// from the part external IDs.
				string bodyType = MonoSingletonAuto<PlayerManager>.Instance.ValidateBodyType(bodyDef.bodyType);
				ShowCharacter(bodyType, listOfCharacterPartExternalIDs.ToArray(), CraftCharacterContext.ProfileExternal);
			} 
		} 
		
	}
	
	/// <summary>
	/// Maps a friendly ID to its external ID and sums by that ID.
	/// </summary>
	int GetCommodityCount(string friendlyID)
	{
		int testExternalID = MonoSingletonAuto<CardDefinitionManager>.Instance.FriendlyIDToExternalID(friendlyID);
		return GetCommodityCount( testExternalID);
	}
	
	/// <summary>
	/// Adds the GetValue of every card with the given external ID, so a commodity split over cards
	/// with values 3 and 2 counts as 5. No match gives 0.
	/// </summary>
	int GetCommodityCount( int externalID)
	{
		int count = 0;
		List<MetaCard> propertyList = profileCardList.FindAll(x => x.externalID == externalID);
		if (propertyList != null)
		{
			foreach (MetaCard card in propertyList)
			{
				count += card.GetValue();
			}
		}
		return count;
	}
	
	/// <summary>
	/// Ability and access counts include duplicates, one per card.
	/// </summary>
	int GetAbilityCardsCount()
	{
		return profileCardList.Where(x => x.CardType() == typeof(AbilityCard)).Select(x => x).Count();
	}

	int GetAccessCardsCount()
	{
		return profileCardList.Where(x => x.CardType() == typeof(AccessCard)).Select(x => x).Count();
	}

	/// <summary>
	/// Property cards are counted by distinct external ID, so duplicates of one property count
	/// once.
	/// </summary>
	int GetPropertyCardsCount()
	{
		var pCards = profileCardList.Where(x => x.CardType() == typeof(PropertyCard)).Select(x => x);
		System.Collections.Generic.Dictionary<int, bool> seenProps = new System.Collections.Generic.Dictionary<int, bool>();
		foreach(var pc in pCards)
		{
			seenProps[pc.externalID] = true;
		}

		return seenProps.Count;
	}
	
	protected override void OnCartelAction(UIControl uiControl)
	{
		// Mirrors the cartel panel: it views the player's cartel if they have one, otherwise it
		// sends an invite for playerID when the viewer is in a cartel. Neither branch runs when
		// both players lack a cartel.
		if( profile.CartelUID.Valid() )
		{
			MenuMode_CartelView.ShowWithCartel(profile.CartelUID);
		}
		else if( MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID.Valid() )
		{
			UIHelper.ShowServerWaitDialog();

			MonoSingletonAuto<ProfileManager>.Instance.RequestCartelInviteMember(playerID, string.Empty,
				delegate(bool errorOccurred)
				{
					if(errorOccurred == false)
					{
						// On success the wait dialog is dismissed, and a confirmation text dialog
						// is shown if the shared dialog object and its camera are available.
						UIHelper.DismissServerWaitDialog();
						
						ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
						
						if(modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()) == true)
						{
							modalDialog.SetActionHandler( null );
							modalDialog.SetCloseHandler( null );
							modalDialog.InvokeDialogForText(
								TextManager.Msg("CHAT_PopUpMenu_InviteToJoinCartel_Title"),
								TextManager.Msg("CHAT_PopUpMenu_InviteToJoinCartel_Prompt"),
								TextManager.Msg("CHAT_PopUpMenu_InviteToJoinCartel_ButtonText") );
						}
					}
					else
					{
						ServerErrorHandler.ProcessServerError();
					}
				});
		}
	}
	
	protected override void OnClickLinkAttributes(UIControl uiControl)
	{
		// Each value is the base constant plus the count times the increment; with base 100, count
		// 3 and increment 5, the armour value is 115. The values are stored in static fields of
		// MenuMode_AttributesExternal before the transition, so that mode can read them.
		MenuMode_AttributesExternal.attributeValueArmour = MetaConstsManager.metaConsts.playerBaseArmour + GetCommodityCount("commodityAttributeArmour") * MetaConstsManager.metaConsts.playerArmourIncrement;
		MenuMode_AttributesExternal.attributeValueAttack = MetaConstsManager.metaConsts.playerBaseAttack + GetCommodityCount("commodityAttributeAttack") * MetaConstsManager.metaConsts.playerAttackIncrement;
		MenuMode_AttributesExternal.attributeValueBusiness = MetaConstsManager.metaConsts.playerBaseBusiness + GetCommodityCount("commodityAttributeBusiness") * MetaConstsManager.metaConsts.playerBusinessIncrement;
		MenuMode_AttributesExternal.attributeValueHealth = MetaConstsManager.metaConsts.playerBaseHealth + GetCommodityCount("commodityAttributeHealth") * MetaConstsManager.metaConsts.playerHealthIncrement;
		MenuMode_AttributesExternal.attributeValueRecovery = MetaConstsManager.metaConsts.playerBaseRecovery + GetCommodityCount("commodityAttributeRecovery") * MetaConstsManager.metaConsts.playerRecoveryIncrement;
		
		MenuController.TransitionToMode(MenuController.MenuModes.attributesExternal);
	}

	protected override void OnClickLinkCardCollection(UIControl uiControl)
	{
		// The card collection receives this snapshot's list before the transition.
		MenuMode_CardCollection.SetCards(profileCardList);
		MenuController.TransitionToMode(MenuController.MenuModes.cardCollection);
	}

	protected override void OnClickLinkIncome(UIControl uiControl)
	{
		// Not Implemented
	}
	
	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
