/*
 * Character and wardrobe screen (mode character), the Wardrobe tab of the bottom strip and the
 * tutorials: the player's character and the part chosen in each slot (head, torso, legs,
 * accessory). Previous and next step through the parts of the shown slot (through the
 * CharacterManager craft character); a part the player does not own is bought with its shop item
 * (MetaPurchaseManager); Done puts the owned chosen parts on the character. Set up for character
 * select (the home state tutorial), previous and next step through the player's characters
 * instead and Done makes the shown one the player's character (in the tutorial, then its state is chosen).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MenuMode_CharacterNew : MenuMode
{
	public static readonly string modeScene = "MenuScene_CharacterNew";

	private static bool characterSelect;

	private static readonly IList<string> partTypes = EnumHelper.EnumNames(typeof(BodyPartType));

	private string bodyType;
	private int partTypeIndex;

	private UITextBlock uiTextBlockBody;
	private UITextBlock uiTextBlockPart;
	private UITextBlock uiTextBlockName;
	private XUIButton buttonPrevious = new XUIButton();
	private XUIButton buttonNext = new XUIButton();
	private XUIButton buttonSlot = new XUIButton();
	private XUIButton buttonBuy = new XUIButton();
	private XUIButton buttonDone = new XUIButton();

	public static void SetupForCharacterSelect(bool characterSelect)
	{
		MenuMode_CharacterNew.characterSelect = characterSelect;
	}

	/// <summary>
	/// True when any of the player's characters has a part on offer that can be bought with gold
	/// or cash.
	/// </summary>
	public static bool HasPurchasableClothes()
	{
		foreach (string body in MonoSingletonAuto<CharacterManager>.Instance.AvailableCharacterTypesFromProfile)
		{
			if (MonoSingletonAuto<PlayerManager>.Instance.CraftingCharacter(CraftCharacterContext.Player, body).HasPurchasableClothes())
			{
				return true;
			}
		}
		return false;
	}

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiTextBlockBody = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Body");
		uiTextBlockPart = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Part");
		uiTextBlockName = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Name");
		buttonPrevious.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Previous"), uiControl => Step(false), XUIButton.StateType.AnimateBorderColours);
		buttonNext.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Next"), uiControl => Step(true), XUIButton.StateType.AnimateBorderColours);
		buttonSlot.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Slot"), OnClickSlot, XUIButton.StateType.AnimateBorderColours);
		buttonBuy.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Buy"), OnClickBuy, XUIButton.StateType.AnimateBorderColours);
		buttonDone.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Done"), OnClickDone, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		MetaCard bodyCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard(MonoSingletonAuto<ProfileManager>.Instance.GetBody());
		bodyType = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID<CharacterCardDefinition>(bodyCard.externalID).bodyType;
		partTypeIndex = 0;
		Populate();

		foreach (XUIButton button in Buttons())
		{
			button.InstallEventHandlers();
		}

		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);

		// the home state tutorial's character step has its own dialog
		if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseCharacter)
		{
			TutorialDialog.DoSelectHomeState_ChooseCharacter();
		}
	}

	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		// The tutorial's arrow leads to the character or the part it names: the step through them until
		// it is shown (a character where the steps go through characters, a part in its slot), Buy while
		// the part is not owned, then Done.
		string focusCharacter = UITutorialArrowHelpers.GetFocusOn_AlternateCharacter();
		int focusPart = UITutorialArrowHelpers.GetFocusOn_Character();
		XUIButton focus = null;
		if (focusCharacter != null && characterSelect)
		{
			focus = (MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(Craft().BodyCard().externalID) == focusCharacter) ? buttonDone : buttonNext;
		}
		else if (focusPart != 0)
		{
			CharacterPartCardDefinition part = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID<CharacterPartCardDefinition>(focusPart);
			focus = (part.bodyPart != partTypes[partTypeIndex]) ? buttonSlot
				: (ShownPartID() != focusPart) ? buttonNext
				: (MonoSingletonAuto<ProfileManager>.Instance.FindCard(focusPart) == null) ? buttonBuy : buttonDone;
		}
		if (focus != null)
		{
			UITutorialArrow.Track(focus.GetUIButton(), UITutorialArrow.Position.Above, UITutorialArrow.ZTrack.Relative, 10);
		}
	}

	public override void End(MenuController menuController, int nextMode)
	{
		foreach (XUIButton button in Buttons())
		{
			button.RemoveEventHandlers();
		}
		characterSelect = false;
		base.End(menuController, nextMode);
	}

	private XUIButton[] Buttons()
	{
		return new XUIButton[] { buttonPrevious, buttonNext, buttonSlot, buttonBuy, buttonDone };
	}

	private CharacterManager.CraftCharacter Craft()
	{
		return MonoSingletonAuto<PlayerManager>.Instance.CraftingCharacter(CraftCharacterContext.Player, bodyType);
	}

	private int ShownPartID()
	{
		return Craft().EquippedPartExternalID(partTypes[partTypeIndex]);
	}

	private void Populate()
	{
		uiTextBlockBody.Text = bodyType;
		uiTextBlockPart.Text = partTypes[partTypeIndex];
		int partID = ShownPartID();
		uiTextBlockName.Text = (partID == -1) ? string.Empty : MonoSingletonAuto<CardDefinitionManager>.Instance.CardTitleText(Craft().EquippedPartFriendlyID(partTypes[partTypeIndex]));

		bool buyable = !characterSelect && partID != -1 && MonoSingletonAuto<ProfileManager>.Instance.FindCard(partID) == null
			&& MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItemsByCardID(partID) != null;
		buttonBuy.SetVisibility(buyable ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed);
		buttonSlot.SetVisibility(characterSelect ? UIElement.VisibilityType.Collapsed : UIElement.VisibilityType.Visible);
	}

	private void Step(bool next)
	{
		if (characterSelect)
		{
			PlayerManager playerManager = MonoSingletonAuto<PlayerManager>.Instance;
			bodyType = next ? playerManager.NextCraftCharacter(bodyType) : playerManager.PreviousCraftCharacter(bodyType);
		}
		else if (next)
		{
			Craft().SelectNextPart(partTypes[partTypeIndex]);
		}
		else
		{
			Craft().SelectPreviousPart(partTypes[partTypeIndex]);
		}
		Populate();
	}

	private void OnClickSlot(UIControl uiControl)
	{
		partTypeIndex = (partTypeIndex + 1) % partTypes.Count;
		Populate();
	}

	private void OnClickBuy(UIControl uiControl)
	{
		PurchaseItem item = MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItemsByCardID(ShownPartID())[0];
		ServerDataManager.ServerResponseDel onPaid = delegate(bool error)
		{
			if (error)
			{
				return;
			}
			UIHelper.ShowServerWaitDialog();
			MonoSingletonAuto<ProfileManager>.Instance.RequestPurchaseItem(item.id, delegate(bool purchaseError)
			{
				UIHelper.DismissServerWaitDialog();
				if (purchaseError)
				{
					ServerErrorHandler.ProcessServerError();
					return;
				}
				Populate();
			});
		};
		if (item.CanBuyWithGold)
		{
			MenuMode_Helpers.AttemptPurchaseWithGold(item.DiscountGoldCost, onPaid);
		}
		else if (item.CanBuyWithCash)
		{
			MenuMode_Helpers.AttemptPurchaseWithCash(item.DiscountCashCost, onPaid);
		}
		else
		{
			MenuMode_Helpers.AttemptPurchaseWithToken(item.DiscountTokenCost, onPaid);
		}
	}

	private void OnClickDone(UIControl uiControl)
	{
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		MetaCard bodyCard = Craft().BodyCard();
		ServerDataManager.ServerResponseDel onSaved = delegate(bool error)
		{
			UIHelper.DismissServerWaitDialog();
			if (error)
			{
				ServerErrorHandler.ProcessServerError();
				return;
			}
			// the home state tutorial goes on from its character to its state
			if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.SelectHomeState_ChooseCharacter)
			{
				TutorialDialog.DoSelectHomeState_Page2();
			}
			MenuController.TransitionToPreviousMode();
		};

		UIHelper.ShowServerWaitDialog();
		if (characterSelect)
		{
			profileManager.RequestUseBody(bodyCard.InternalID, onSaved);
			return;
		}
		// Only owned parts go on the character; a part on show that is not bought stays off.
		List<MetaID> parts = new List<MetaID>();
		foreach (string partType in partTypes)
		{
			MetaCard partCard = profileManager.FindCard(Craft().EquippedPartExternalID(partType));
			if (partCard != null)
			{
				parts.Add(partCard.InternalID);
			}
		}
		profileManager.RequestUseBodyPart(bodyCard.InternalID, parts.ToArray(), onSaved);
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
