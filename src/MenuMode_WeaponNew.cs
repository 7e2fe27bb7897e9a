/*
 * Runs a menu screen for browsing craftable weapons and their parts. The outer class owns the
 * shared state: whole-weapon or part mode, the chosen action, input gating and the 3D weapon
 * camera. Two nested panels read that state to show the name, rarity, stats and action button.
 * Clicks change the crafting editor held by WeaponManager, then call RefreshWeapon_Async to
 * rebuild the model and Populate to redraw both panels, while purchases and equips wait on server
 * callbacks and a coroutine. Awake must run before Begin, because Begin uses the camera map and
 * the panels that Awake binds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALVATIA;
using UnityEngine;

public sealed class MenuMode_WeaponNew : MenuMode
{
	/// <summary>
	/// Which action the details panel's button offers. DetailsPanel.Populate picks it and
	/// UpdateActionMode shows the matching border. OnClickAction only acts on Edit, Equip and the
	/// three Buy values.
	/// </summary>
	public enum ActionMode
	{
		None,
		Edit,
		Equip,
		Equipped,
		BuyCash,
		BuyGold,
		BuyToken,
		Owned,
		SoldOut
	}

	/// <summary>
	/// Weapon browses whole weapons with previous/next. Parts browses parts of the selected slot
	/// and also shows the part icon grid and the progress bar.
	/// </summary>
	public enum Mode
	{
		Weapon,
		Parts
	}

	/// <summary>
	/// Lower panel that shows either a locked message or stat deltas, plus one action button whose
	/// border follows the current ActionMode. It keeps no mode state of its own: it reads
	/// currentMode and reads and writes currentAction on the owning menu mode.
	/// </summary>
	private sealed class DetailsPanel
	{
		private GameObject goRoot;

		private XUIButton buttonPrevious = new XUIButton();

		private XUIButton buttonNext = new XUIButton();

		/// <summary>
		/// Public so OnClickAction and the purchase coroutine can disable and re-enable it while a
		/// purchase is in flight.
		/// </summary>
		public XUIButton buttonAction = new XUIButton();

		private UITextBlock uiTextBlockClipSize;

		private UITextBlock uiTextBlockDamage;

		private UITextBlock uiTextBlockReload;

		private UITextBlock uiTextBlockRateOfFire;

		private UITextBlock uiTextBlockLocked1;

		private UIGrid uiGridLocked;

		private UIGrid uiGridDetails;

		/// <summary>
		/// Public so the tutorial arrow can track it.
		/// </summary>
		public UIButton uiButtonAction;

		private UIBorder uiBorderActionEdit;

		private UIBorder uiBorderActionEditDisabled;

		private UIBorder uiBorderActionEquip;

		private UIBorder uiBorderActionEquipped;

		private UIBorder uiBorderActionGold;

		private UIBorder uiBorderActionCash;

		private UIBorder uiBorderActionToken;

		private UIBorder uiBorderActionSoldOut;

		private UIBorder uiBorderActionOwned;

		private UITextBlock uiTextBlockGoldCost;

		private UITextBlock uiTextBlockCashCost;

		private UITextBlock uiTextBlockTokenCost;

		private MenuMode_WeaponNew menuMode;

		/// <summary>
		/// Looks up each child control by its scene name under goRoot and wires Previous, Next and
		/// Action to the owning menu mode's handlers. It must run before InstallEventHandlers. Only
		/// the action button is bound with the extra true argument.
		/// </summary>
		public void Bind(GameObject goRoot, MenuMode_WeaponNew mode)
		{
			this.goRoot = goRoot;
			menuMode = mode;
			buttonPrevious.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Previous"), menuMode.OnClickPrevious, XUIButton.StateType.AnimateBorderColours);
			buttonNext.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Next"), menuMode.OnClickNext, XUIButton.StateType.AnimateBorderColours);
			uiTextBlockClipSize = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: ClipSize");
			uiTextBlockDamage = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Damage");
			uiTextBlockReload = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Reload");
			uiTextBlockRateOfFire = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: ROF");
			uiTextBlockLocked1 = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Locked1");
			uiGridLocked = Helper.FindInChildren<UIGrid>(goRoot, "Grid: Locked");
			uiGridDetails = Helper.FindInChildren<UIGrid>(goRoot, "Grid: Details");
			uiButtonAction = Helper.FindInChildren<UIButton>(goRoot, "Button: Action");
			uiBorderActionEdit = Helper.FindInChildren<UIBorder>(goRoot, "Border: Edit");
			uiBorderActionEditDisabled = Helper.FindInChildren<UIBorder>(goRoot, "Border: EditDisabled");
			uiBorderActionEquip = Helper.FindInChildren<UIBorder>(goRoot, "Border: Equip");
			uiBorderActionEquipped = Helper.FindInChildren<UIBorder>(goRoot, "Border: Equipped");
			uiBorderActionGold = Helper.FindInChildren<UIBorder>(goRoot, "Border: Gold");
			uiBorderActionCash = Helper.FindInChildren<UIBorder>(goRoot, "Border: Cash");
			uiBorderActionToken = Helper.FindInChildren<UIBorder>(goRoot, "Border: Token");
			uiBorderActionSoldOut = Helper.FindInChildren<UIBorder>(goRoot, "Border: SoldOut");
			uiBorderActionOwned = Helper.FindInChildren<UIBorder>(goRoot, "Border: Owned");
			uiTextBlockCashCost = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: CashCost");
			uiTextBlockGoldCost = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: GoldCost");
			uiTextBlockTokenCost = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: TokenCost");
			buttonAction.Bind(uiButtonAction, menuMode.OnClickAction, XUIButton.StateType.AnimateBorderColours, true);
		}

		/// <summary>
		/// Besides toggling the root, this restarts the camera ease, so the camera slides in again
		/// from the offset start pose.
		/// </summary>
		public void SetActive(bool active)
		{
			goRoot.SetActive(active);
			menuMode.InitWeaponCamera();
		}

		public void InstallEventHandlers()
		{
			buttonPrevious.InstallEventHandlers();
			buttonNext.InstallEventHandlers();
			buttonAction.InstallEventHandlers();
		}

		public void RemoveEventHandlers()
		{
			buttonPrevious.RemoveEventHandlers();
			buttonNext.RemoveEventHandlers();
			buttonAction.RemoveEventHandlers();
		}

		/// <summary>
		/// Chooses between a locked message and the stats view, sets the action mode, then fills
		/// four stat lines. HasCompleteBaseWeapon returns a count, and any value above zero is
		/// treated as pieces still missing. With "Common" it gates the whole weapon type before any
		/// part logic runs.
		/// </summary>
		public void Populate()
		{
			string editingWeaponType = WeaponManager.GetCraftingEditor().editingWeaponType;
			int num = MonoSingletonAuto<ProfileManager>.Instance.HasCompleteBaseWeapon(editingWeaponType, "Common");
			if (num > 0)
			{
				// All three placeholders are filled with the count and the localised weapon name,
				// whichever of them the localised template uses.
				string text = TextManager.Msg("WEPN_MoreJigsawsWeaponNum").Replace("<JIGSAWSNEEDEDNUM>", num.ToString()).Replace("<JIGSAWSNEEDEDPART>", TextManager.Msg("WEAP_Name_" + editingWeaponType));
				text = text.Replace("<JIGSAWSNEEDED>", num + " " + TextManager.Msg("WEAP_Name_" + editingWeaponType));
				uiGridDetails.Visibility = UIElement.VisibilityType.Hidden;
				uiGridLocked.Visibility = UIElement.VisibilityType.Visible;
				uiTextBlockLocked1.Text = text;
				// Returns before the stat block, so the hidden stat labels keep whatever text they
				// last had.
				SetActionMode(ActionMode.None);
				return;
			}
			uiGridLocked.Visibility = UIElement.VisibilityType.Hidden;
			uiGridDetails.Visibility = UIElement.VisibilityType.Visible;
			// Weapon mode always offers Edit. Parts mode chooses from ownership, completeness and
			// shop data.
			if (menuMode.currentMode == Mode.Weapon)
			{
				SetActionMode(ActionMode.Edit);
			}
			else
			{
				int externalID = WeaponManager.GetCraftingEditor().CurrentPartExternalID();
				MetaCard metaCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard(externalID);
				// When no part definition is found, no SetActionMode call runs on this path, so
				// currentAction keeps its previous value.
				WeaponCraftPartCardDefinition weaponCraftPartCardDefinition = (WeaponCraftPartCardDefinition)MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(externalID, typeof(WeaponCraftPartCardDefinition));
				if (weaponCraftPartCardDefinition != null)
				{
					WeaponCraftPartCardDefinition equippedWeaponPartCard = WeaponManager.GetCraftingEditor().GetEquippedWeaponPartCard();
					// A null card means the profile does not own this part, so it can be locked,
					// bought or sold out. Otherwise it is owned and can be equipped.
					if (metaCard == null)
					{
						// Checked against the part's own type and rarity, so a part can be locked
						// even when the Common base is complete.
						num = MonoSingletonAuto<ProfileManager>.Instance.HasCompleteBaseWeapon(weaponCraftPartCardDefinition.type, weaponCraftPartCardDefinition.rarity);
						if (num > 0)
						{
							// Uses the singular template when exactly one piece is missing (num is
							// at least 1 here) and the plural template for two or more. In this
							// message JIGSAWSNEEDED gets the raw weapon type string, not its
							// localised name.
							string text2 = ((num <= 1) ? TextManager.Msg("WEPN_MoreJigsawsNumPart").Replace("<JIGSAWSNEEDED>", num + " " + editingWeaponType) : TextManager.Msg("WEPN_MoreJigsawsNumParts").Replace("<JIGSAWSNEEDED>", num + " " + editingWeaponType));
							text2 = text2.Replace("<JIGSAWSNEEDEDNUM>", num.ToString());
							text2 = text2.Replace("<JIGSAWSNEEDEDPART>", TextManager.Msg("WEAP_Name_" + editingWeaponType));
							uiGridDetails.Visibility = UIElement.VisibilityType.Hidden;
							uiGridLocked.Visibility = UIElement.VisibilityType.Visible;
							uiTextBlockLocked1.Text = text2;
							SetActionMode(ActionMode.None);
						}
						else
						{
							// Shop entries for the current part in the "weapon" context. Only the
							// first entry is read, and a null list gives SoldOut.
							List<PurchaseItem> purchaseItemsByCardIDAndContext = MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItemsByCardIDAndContext(WeaponManager.GetCraftingEditor().CurrentPartID(), "weapon");
							if (purchaseItemsByCardIDAndContext != null)
							{
								// Price multiplier for the labels. It stays 1 unless the entry is
								// flagged discountWeapon, in which case it becomes the profile
								// value divided by 100. For example, 75 with a gold cost of 200
								// shows (int)(200*0.75) = 150.
								float num2 = 1f;
								if (purchaseItemsByCardIDAndContext[0].discountWeapon)
								{
									num2 = MonoSingletonAuto<ProfileManager>.Instance.PlotBuffDiscountWeaponPrice() / 100f;
								}
								// The int cast truncates, so 199 * 0.75 = 149.25 is shown as 149.
								uiTextBlockGoldCost.Text = ((int)((float)purchaseItemsByCardIDAndContext[0].DiscountGoldCost * num2)).ToString();
								uiTextBlockCashCost.Text = ((int)((float)purchaseItemsByCardIDAndContext[0].DiscountCashCost * num2)).ToString();
								uiTextBlockTokenCost.Text = ((int)((float)purchaseItemsByCardIDAndContext[0].DiscountTokenCost * num2)).ToString();
								// Currency priority is cash, then gold, then tokens. The first
								// allowed one becomes the action even when several are allowed.
								if (purchaseItemsByCardIDAndContext[0].CanBuyWithCash)
								{
									SetActionMode(ActionMode.BuyCash);
								}
								else if (purchaseItemsByCardIDAndContext[0].CanBuyWithGold)
								{
									SetActionMode(ActionMode.BuyGold);
								}
								else if (purchaseItemsByCardIDAndContext[0].CanBuyWithTokens)
								{
									SetActionMode(ActionMode.BuyToken);
								}
								else
								{
									SetActionMode(ActionMode.SoldOut);
								}
							}
							else
							{
								SetActionMode(ActionMode.SoldOut);
							}
						}
					}
					else
					{
						// An owned part can still be locked by this count. It then shows the Owned
						// border, and OnClickAction does nothing for Owned.
						num = MonoSingletonAuto<ProfileManager>.Instance.HasCompleteBaseWeapon(weaponCraftPartCardDefinition.type, weaponCraftPartCardDefinition.rarity);
						if (num > 0)
						{
							string text3 = ((num <= 1) ? TextManager.Msg("WEPN_MoreJigsawsNumPart").Replace("<JIGSAWSNEEDED>", num + " " + editingWeaponType) : TextManager.Msg("WEPN_MoreJigsawsNumParts").Replace("<JIGSAWSNEEDED>", num + " " + editingWeaponType));
							text3 = text3.Replace("<JIGSAWSNEEDEDNUM>", num.ToString());
							text3 = text3.Replace("<JIGSAWSNEEDEDPART>", TextManager.Msg("WEAP_Name_" + editingWeaponType));
							uiGridDetails.Visibility = UIElement.VisibilityType.Hidden;
							uiGridLocked.Visibility = UIElement.VisibilityType.Visible;
							uiTextBlockLocked1.Text = text3;
							SetActionMode(ActionMode.Owned);
						}
						else if (equippedWeaponPartCard != null && equippedWeaponPartCard.externalID == metaCard.externalID)
						{
							SetActionMode(ActionMode.Equipped);
						}
						else
						{
							SetActionMode(ActionMode.Equip);
						}
					}
				}
			}
			// Builds text4, the damage strings of the parts listed on the owned base cards of the
			// edited weapon type. These are the baseline values in the deltas.
			MetaCard[] array = MonoSingletonAuto<ProfileManager>.Instance.WeaponBaseCards();
			string text4 = string.Empty;
			MetaCard[] array2 = array;
			foreach (MetaCard metaCard2 in array2)
			{
				WeaponBaseCardDefinition weaponBaseCardDefinition = (WeaponBaseCardDefinition)MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(metaCard2.externalID, typeof(WeaponBaseCardDefinition));
				// Only base cards of the weapon type being edited contribute.
				if (weaponBaseCardDefinition.type != WeaponManager.GetCraftingEditor().editingWeaponType)
				{
					continue;
				}
				// Re-fetches the card by internal ID. Cards that are null or have no Data
				// contribute nothing.
				MetaCard metaCard3 = MonoSingletonAuto<ProfileManager>.Instance.FindCard(metaCard2.internalID);
				if (metaCard3 == null || metaCard3.Data == null)
				{
					continue;
				}
				// Data holds part card IDs as strings, converted through MetaID. IDs the profile
				// cannot find are skipped.
				string[] data = metaCard3.Data;
				foreach (string key in data)
				{
					MetaCard metaCard4 = MonoSingletonAuto<ProfileManager>.Instance.FindCard((MetaID)key);
					if (metaCard4 != null)
					{
						WeaponCraftPartCardDefinition weaponCraftPartCardDefinition2 = (WeaponCraftPartCardDefinition)MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(metaCard4.ExternalID, typeof(WeaponCraftPartCardDefinition));
						if (weaponCraftPartCardDefinition2 != null && weaponCraftPartCardDefinition2.damageString != string.Empty)
						{
							// Each string is appended with a leading space, giving for example " a
							// b", which ParseAttacker receives as one string.
							text4 = text4 + " " + weaponCraftPartCardDefinition2.damageString;
						}
					}
				}
			}
			// text5 collects the damage strings of the parts currently selected in the editor,
			// looked up by friendly ID per part type. These give the "new" values in the deltas.
			WeaponManager.CraftingWeapon craftingWeapon = WeaponManager.GetCraftingEditor().EditingWeapon();
			string text5 = string.Empty;
			foreach (KeyValuePair<string, string> item in craftingWeapon.partTypeToCurrentPartMap)
			{
				WeaponCraftPartCardDefinition weaponCraftPartCardDefinition3 = (WeaponCraftPartCardDefinition)MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyIDType(item.Value, typeof(WeaponCraftPartCardDefinition));
				if (weaponCraftPartCardDefinition3 != null && weaponCraftPartCardDefinition3.damageString != string.Empty)
				{
					text5 = text5 + " " + weaponCraftPartCardDefinition3.damageString;
				}
			}
			// Both strings are parsed against the same weapon database entry, so the two handlers
			// differ only in their part modifiers.
			int num3 = MonoSingletonAuto<MetaWeaponManager>.Instance.CraftWeaponDBidFromType(editingWeaponType);
			WeaponDatabase.WeaponDBItem weaponByID = WeaponDatabase.GetWeaponByID(num3);
			DamageHandler damageHandler = new DamageHandler();
			damageHandler.ParseAttacker(text5, weaponByID);
			DamageHandler damageHandler2 = new DamageHandler();
			damageHandler2.ParseAttacker(text4, weaponByID);
			// Stats are only written when the database entry exists. Otherwise the labels keep
			// their previous text.
			if (weaponByID != null)
			{
				float resolvedDamage = damageHandler.GetResolvedDamage("reload");
				// Clip and base damage are truncated to whole numbers, while reload and rate of
				// fire keep their fractions. GetResolvedDamage with no key gives the damage stat.
				float resolvedDamage2 = (int)damageHandler.GetResolvedDamage("clip");
				float resolvedDamage3 = damageHandler.GetResolvedDamage("rof");
				float resolvedDamage4 = (int)damageHandler.GetResolvedDamage();
				float resolvedDamage5 = damageHandler2.GetResolvedDamage("reload");
				float resolvedDamage6 = (int)damageHandler2.GetResolvedDamage("clip");
				float resolvedDamage7 = damageHandler2.GetResolvedDamage("rof");
				float resolvedDamage8 = (int)damageHandler2.GetResolvedDamage();
				uiTextBlockDamage.Text = DeltaString(resolvedDamage4, resolvedDamage8, string.Empty);
				// Reload passes the "s" suffix, which also swaps the colour choice in DeltaString.
				uiTextBlockReload.Text = DeltaString(resolvedDamage, resolvedDamage5, "s");
				uiTextBlockClipSize.Text = DeltaString(resolvedDamage2, resolvedDamage6, string.Empty);
				uiTextBlockRateOfFire.Text = DeltaString(resolvedDamage3, resolvedDamage7, string.Empty);
			}
		}

		/// <summary>
		/// Formats one stat as rich text: the old value followed by a coloured signed difference,
		/// or just the value when the two are equal. Both inputs are first rounded to two decimals,
		/// so tiny float differences count as equal. For "s" an increase uses the first tag and a
		/// decrease the second; other stats use the reverse. Example: old 1.5, new 1.25, "s" gives
		/// the old value 1.5s, then -0.25s wrapped in the second tag.
		/// </summary>
		private string DeltaString(float newValue, float oldValue, string secs)
		{
			string result;
			string arg = "<#bf392b>";
			string arg2 = "<#30ba55>";
			newValue = (float)System.Math.Round(newValue, 2);
			oldValue = (float)System.Math.Round(oldValue, 2);
			if (oldValue == newValue)
			{
				// In the equal case only the value is shown, with no delta part.
				result = $"<#ffb513>{newValue:0.##}{secs}</>";
			}
			else if (newValue > oldValue)
			{
				string arg3 = ((secs == "s") ? arg : arg2);
				// The plus sign is written explicitly here. In the decrease branch the minus sign
				// comes from formatting the negative difference.
				result = $"<#ffb513>{oldValue:0.##}{secs}</> {arg3}+{newValue - oldValue:0.##}{secs}</>";
			}
			else
			{
				string arg3 = ((secs == "s") ? arg2 : arg);
				result = $"<#ffb513>{oldValue:0.##}{secs}</> {arg3}{newValue - oldValue:0.##}{secs}</>";
			}
			return result;
		}

		/// <summary>
		/// Only toggles previous/next. The action button is handled through buttonAction.
		/// </summary>
		public void EnableButtons(bool state)
		{
			buttonPrevious.EnableButton(state);
			buttonNext.EnableButton(state);
		}

		/// <summary>
		/// The panel's single writer of currentAction. It always refreshes the visuals right away
		/// so the border and the button state match the action.
		/// </summary>
		public void SetActionMode(ActionMode action)
		{
			menuMode.currentAction = action;
			UpdateActionMode();
		}

		/// <summary>
		/// Shows exactly one border per action, with EditDisabled standing for None (None is the
		/// first enum value, 0). The final assignment decides the button state: disabled for None
		/// and Equipped, enabled otherwise, including Owned and SoldOut, where a click does
		/// nothing.
		/// </summary>
		public void UpdateActionMode()
		{
			uiButtonAction.Disabled = menuMode.currentAction == ActionMode.None;
			uiBorderActionEdit.Visibility = ((menuMode.currentAction == ActionMode.Edit) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
			uiBorderActionEditDisabled.Visibility = ((menuMode.currentAction != 0) ? UIElement.VisibilityType.Hidden : UIElement.VisibilityType.Visible);
			uiBorderActionEquip.Visibility = ((menuMode.currentAction == ActionMode.Equip) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
			uiBorderActionEquipped.Visibility = ((menuMode.currentAction == ActionMode.Equipped) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
			uiBorderActionGold.Visibility = ((menuMode.currentAction == ActionMode.BuyGold) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
			uiBorderActionCash.Visibility = ((menuMode.currentAction == ActionMode.BuyCash) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
			uiBorderActionToken.Visibility = ((menuMode.currentAction == ActionMode.BuyToken) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
			uiBorderActionOwned.Visibility = ((menuMode.currentAction == ActionMode.Owned) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
			uiBorderActionSoldOut.Visibility = ((menuMode.currentAction == ActionMode.SoldOut) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
			uiButtonAction.Disabled = menuMode.currentAction == ActionMode.Equipped || menuMode.currentAction == ActionMode.None;
		}
	}

	/// <summary>
	/// Upper panel with the weapon or part title, a rarity icon and a description line, plus its
	/// own previous/next pair wired to the same handlers as the details panel. It tracks which slot
	/// is being edited and mirrors it into the crafting editor's editingPartType.
	/// </summary>
	private sealed class NamePanel
	{
		/// <summary>
		/// Starts at 1, so default(EquipMode) is 0 and matches no member. SetModeFromType passes
		/// that value for unrecognised strings, and SetMode then leaves editingPartType unchanged.
		/// </summary>
		public enum EquipMode
		{
			Body = 1,
			Feed,
			Barrel,
			Accessory,
			Style
		}

		private GameObject goRoot;

		private XUIButton buttonPrevious = new XUIButton();

		private XUIButton buttonNext = new XUIButton();

		private UITextBlock uiTextBlockItemTitle;

		private UITextBlock uiTextBlockItemDesc1;

		private UIImage uiImageIconRarity;

		/// <summary>
		/// Public so ActivatePrevNextButtons can disable them and the tutorial arrow can track
		/// them.
		/// </summary>
		public UIButton uiButtonPrev;

		public UIButton uiButtonNext;

		public UIImage uiImagePrev;

		public UIImage uiImageNext;

		private EquipMode currentEquipMode = EquipMode.Body;

		private int currentEquipItemIndex;

		private MenuMode_WeaponNew menuMode;

		public void Bind(GameObject goRoot, MenuMode_WeaponNew mode)
		{
			this.goRoot = goRoot;
			menuMode = mode;
			uiButtonNext = Helper.FindInChildren<UIButton>(goRoot, "Button: Next2");
			uiButtonPrev = Helper.FindInChildren<UIButton>(goRoot, "Button: Previous2");
			uiImageNext = Helper.FindInChildren<UIImage>(goRoot, "Image: Next");
			uiImagePrev = Helper.FindInChildren<UIImage>(goRoot, "Image: Prev");
			buttonPrevious.Bind(uiButtonPrev, menuMode.OnClickPrevious, XUIButton.StateType.AnimateBorderColours);
			buttonNext.Bind(uiButtonNext, menuMode.OnClickNext, XUIButton.StateType.AnimateBorderColours);
			uiTextBlockItemTitle = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Title");
			uiTextBlockItemDesc1 = Helper.FindInChildren<UITextBlock>(goRoot, "TextBlock: Description");
			uiImageIconRarity = Helper.FindInChildren<UIImage>(goRoot, "Image: Rarity");
		}

		public void SetActive(bool active)
		{
			goRoot.SetActive(active);
		}

		public void InstallEventHandlers()
		{
			buttonPrevious.InstallEventHandlers();
			buttonNext.InstallEventHandlers();
		}

		public void RemoveEventHandlers()
		{
			buttonPrevious.RemoveEventHandlers();
			buttonNext.RemoveEventHandlers();
		}

		public EquipMode GetMode()
		{
			return currentEquipMode;
		}

		/// <summary>
		/// Maps the slot to a CraftWeaponPartTypes name through the integer passed to EnumName:
		/// Body 0, Barrel 1, Feed 2, Accessory 3, Style 4. It repopulates only this panel, not the
		/// details panel.
		/// </summary>
		public void SetMode(EquipMode newMode)
		{
			currentEquipMode = newMode;
			if (newMode == EquipMode.Body)
			{
				WeaponManager.GetCraftingEditor().editingPartType = EnumHelper.EnumName(typeof(CraftWeaponPartTypes), 0);
			}
			if (newMode == EquipMode.Feed)
			{
				WeaponManager.GetCraftingEditor().editingPartType = EnumHelper.EnumName(typeof(CraftWeaponPartTypes), 2);
			}
			if (newMode == EquipMode.Accessory)
			{
				WeaponManager.GetCraftingEditor().editingPartType = EnumHelper.EnumName(typeof(CraftWeaponPartTypes), 3);
			}
			if (newMode == EquipMode.Barrel)
			{
				WeaponManager.GetCraftingEditor().editingPartType = EnumHelper.EnumName(typeof(CraftWeaponPartTypes), 1);
			}
			if (newMode == EquipMode.Style)
			{
				WeaponManager.GetCraftingEditor().editingPartType = EnumHelper.EnumName(typeof(CraftWeaponPartTypes), 4);
			}
			Populate();
		}

		/// <summary>
		/// Weapon mode shows the localised weapon name and the owned base's rarity. Parts mode
		/// shows the part name, its first friendly damage line and its rarity icon.
		/// </summary>
		public void Populate()
		{
			string text = string.Empty;
			if (menuMode.currentMode == Mode.Weapon)
			{
				text = WeaponManager.GetCraftingEditor().editingWeaponType;
				uiTextBlockItemTitle.Text = TextManager.Msg("WEAP_Name_" + text);
				CardRarity cardRarity = MonoSingletonAuto<ProfileManager>.Instance.WeaponBaseRarity(WeaponManager.GetCraftingEditor().editingWeaponType);
				// An Unknown rarity from the profile is shown as Common, so the "RARITY_" text and
				// sprite keys always name a real rarity.
				if (cardRarity == CardRarity.Unknown)
				{
					cardRarity = CardRarity.Common;
				}
				// The label is upper-cased with the game culture from LanguageManager, not the
				// system culture.
				uiTextBlockItemDesc1.Text = MonoSingletonAuto<LanguageManager>.Instance.ToUpperForGameCulture(TextManager.Msg("RARITY_" + cardRarity));
				uiImageIconRarity.AtlasSprite = "Rarity_" + cardRarity;
			}
			else
			{
				text = WeaponManager.GetCraftingEditor().CurrentPartName();
				uiTextBlockItemTitle.Text = text;
				int externalID = WeaponManager.GetCraftingEditor().CurrentPartExternalID();
				MetaCard metaCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard(externalID);
				// Uses "as", so a definition of another type becomes null, and the description and
				// icon keep the previous values.
				WeaponCraftPartCardDefinition weaponCraftPartCardDefinition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalIDType(externalID, typeof(WeaponCraftPartCardDefinition)) as WeaponCraftPartCardDefinition;
				if (weaponCraftPartCardDefinition != null)
				{
					List<string> list = DamageHandler.DamageStringToFriendlyString(weaponCraftPartCardDefinition.damageString);
					// Only the first friendly line is shown, wrapped in a colour tag. An empty
					// list clears the text.
					uiTextBlockItemDesc1.Text = ((list.Count <= 0) ? string.Empty : ("<#30ba55>" + list[0] + "</>"));
					uiTextBlockItemDesc1.Visibility = UIElement.VisibilityType.Visible;
					uiImageIconRarity.AtlasSprite = "Rarity_" + weaponCraftPartCardDefinition.rarity;
				}
			}
		}

		public void EnableButtons(bool state)
		{
			buttonPrevious.EnableButton(state);
			buttonNext.EnableButton(state);
		}
	}

	/// <summary>
	/// Camera anchors for one weapon type: its stage transform, one transform per part type, and
	/// the whole-weapon view that UpdateWeaponCamera targets.
	/// </summary>
	private class WeaponPartCameras
	{
		public Transform stageTransform;

		public Dictionary<string, Transform> partTypeToCameraMap = new Dictionary<string, Transform>();

		public Transform wholeViewCamera;
	}

	/// <summary>
	/// Full white, used for the selected part button's image and label.
	/// </summary>
	private Color selectedColour = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Grey tint for unselected button images. Unselected labels use the darker
	/// unselectedTextColour.
	/// </summary>
	private Color unselectedColour = new Color(98f / 255f, 108f / 255f, 108f / 255f, 1f);

	private Color unselectedTextColour = new Color(26f / 255f, 26f / 255f, 26f / 255f, 1f);

	/// <summary>
	/// When true, parts mode also uses the drag/idle rotation in Update. When false, the model
	/// eases to a fixed pose in parts mode.
	/// </summary>
	public bool rotatePartCamera = true;

	private XUIButton buttonBody = new XUIButton();

	private XUIButton buttonClip = new XUIButton();

	private XUIButton buttonSpecial = new XUIButton();

	private XUIButton buttonStyle = new XUIButton();

	private XUIButton buttonTrigger = new XUIButton();

	private UIButton uiButtonBody;

	private UIButton uiButtonClip;

	private UIButton uiButtonSpecial;

	private UIButton uiButtonTrigger;

	private UIButton uiButtonStyle;

	private UITextBlock uiTextBody;

	private UITextBlock uiTextClip;

	private UITextBlock uiTextSpecial;

	private UITextBlock uiTextTrigger;

	private UITextBlock uiTextStyle;

	/// <summary>
	/// Shared with both panels, which read it in Populate, so it must be set before Populate is
	/// called.
	/// </summary>
	public Mode currentMode;

	private DetailsPanel detailsPanel = new DetailsPanel();

	/// <summary>
	/// Written by DetailsPanel.SetActionMode and read by OnClickAction to decide what a click does.
	/// </summary>
	public ActionMode currentAction;

	private NamePanel namePanel = new NamePanel();

	/// <summary>
	/// Begin stores either 28 or 1 here. GoFullScreen keeps the bottom strip hidden when it is 28.
	/// </summary>
	private int oldPrevMode = 1;

	/// <summary>
	/// Shown only in parts mode, by Populate.
	/// </summary>
	private UIGrid iconPanel;

	private UIGrid uiGridWeaponScreen;

	/// <summary>
	/// Grid whose three column widths form the parts progress bar.
	/// </summary>
	private UIGrid uiBorderProgressSlider;

	public static readonly string modeScene = "MenuScene_WeaponNew";

	private EventSet.EventDelegate eventDelOnButtomStripCustomButton;

	/// <summary>
	/// True while the crafting editor rebuilds the model. Every click handler returns early while
	/// it is set.
	/// </summary>
	private bool ignoreButtons;

	/// <summary>
	/// Hidden in Begin and shown by PlayEquipTimeline.
	/// </summary>
	private GameObject goEquippedPrefabInstance;

	private TimelineController equippedTimelineController;

	private UITextBlock equippedTextBlock;

	/// <summary>
	/// Rotation speed in degrees per second about world up (x) and world right (y), built from drag
	/// deltas and idle spin and damped each frame.
	/// </summary>
	private Vector3 velocity = Vector3.zero;

	/// <summary>
	/// Seconds since the last drag movement. Once it passes 5 the idle spin starts.
	/// </summary>
	private float stationaryTimer;

	private bool mouseDragActive;

	private Vector3 previousMouseDragPos;

	private Vector3 currentMouseDragPos;

	private Dictionary<string, WeaponPartCameras> weaponTypeToCameraMap = new Dictionary<string, WeaponPartCameras>();

	/// <summary>
	/// Internal ID of the owned base card for the edited type, set after a refresh when its Common
	/// base is complete. Commits use it, and End asks the server to switch to it if it differs from
	/// the profile's weapon.
	/// </summary>
	private MetaID requestUseWeaponID;

	private Camera weaponCamera;

	/// <summary>
	/// Start pose and progress (0 to 1) of the camera ease toward the target camera transform.
	/// </summary>
	private Quaternion dampedCameraSourceRotation = Quaternion.identity;

	private Vector3 dampedCameraSourcePosition = Vector3.zero;

	private float dampedCameraTime;

	/// <summary>
	/// Binds every scene control once. The five part-type buttons are optional, tested with Unity's
	/// bool conversion; the panels, timeline, grids and camera root are looked up without checks.
	/// Camera stages are built and handed to the crafting editor here, and InitWeaponCamera depends
	/// on that map.
	/// </summary>
	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);
		GameObject sceneRootNode = MenuController.GetSceneRootNode(modeScene);
		uiButtonBody = Helper.FindInChildren<UIButton>(sceneRootNode, "Button: Body");
		uiButtonClip = Helper.FindInChildren<UIButton>(sceneRootNode, "Button: Clip");
		uiButtonSpecial = Helper.FindInChildren<UIButton>(sceneRootNode, "Button: Special");
		uiButtonTrigger = Helper.FindInChildren<UIButton>(sceneRootNode, "Button: Trigger");
		uiButtonStyle = Helper.FindInChildren<UIButton>(sceneRootNode, "Button: Style");
		if ((bool)uiButtonBody)
		{
			buttonBody.Bind(uiButtonBody, OnClickBody, XUIButton.StateType.AnimateBorderColours);
			uiTextBody = Helper.FindInChildren<UITextBlock>(uiButtonBody, "TextBlock");
		}
		if ((bool)uiButtonClip)
		{
			buttonClip.Bind(uiButtonClip, OnClickClip, XUIButton.StateType.AnimateBorderColours);
			uiTextClip = Helper.FindInChildren<UITextBlock>(uiButtonClip, "TextBlock");
		}
		if ((bool)uiButtonSpecial)
		{
			buttonSpecial.Bind(uiButtonSpecial, OnClickSpecial, XUIButton.StateType.AnimateBorderColours);
			uiTextSpecial = Helper.FindInChildren<UITextBlock>(uiButtonSpecial, "TextBlock");
		}
		if ((bool)uiButtonStyle)
		{
			buttonStyle.Bind(uiButtonStyle, OnClickStyle, XUIButton.StateType.AnimateBorderColours);
			uiTextStyle = Helper.FindInChildren<UITextBlock>(uiButtonStyle, "TextBlock");
		}
		if ((bool)uiButtonTrigger)
		{
			buttonTrigger.Bind(uiButtonTrigger, OnClickTrigger, XUIButton.StateType.AnimateBorderColours);
			uiTextTrigger = Helper.FindInChildren<UITextBlock>(uiButtonTrigger, "TextBlock");
		}
		detailsPanel.Bind(Helper.FindInChildren(sceneRootNode, "Grid: WeaponDetails"), this);
		namePanel.Bind(Helper.FindInChildren(sceneRootNode, "Grid: WeaponName"), this);
		iconPanel = Helper.FindInChildren<UIGrid>(sceneRootNode, "Grid: PartIcons");
		uiBorderProgressSlider = Helper.FindInChildren<UIGrid>(sceneRootNode, "Grid:Progress");
		uiGridWeaponScreen = Helper.FindInChildren<UIGrid>(sceneRootNode, "Grid: WeaponScreen");
		goEquippedPrefabInstance = Helper.FindInChildren(sceneRootNode, "Timeline Controller Weapon Equip");
		equippedTimelineController = goEquippedPrefabInstance.GetComponent<TimelineController>();
		// The callback only lets the timeline continue.
		equippedTimelineController.EventCallback = EquippedTimelineEventCallback;
		equippedTextBlock = Helper.FindInChildren<UITextBlock>(sceneRootNode, "TextBlock: EquippedName");
		EnumerateWeaponCameras(Helper.FindInChildren<Transform>(sceneRootNode, "CraftWeaponView").gameObject);
		SetWeaponStages();
	}

	/// <summary>
	/// Asks the editor for the best part of the given bonus type on the edited weapon. A hit
	/// switches the name panel to that part's slot and returns true. Null returns false and changes
	/// nothing.
	/// </summary>
	public bool SelectBestPart(string bonusType)
	{
		string text = WeaponManager.GetCraftingEditor().FindBestPart(WeaponManager.GetCraftingEditor().editingWeaponType, bonusType);
		if (text != null)
		{
			SetModeFromType(text);
			return true;
		}
		return false;
	}

	/// <summary>
	/// "Skin" maps to Style and the other known names map by name. Any other string leaves the
	/// default value 0.
	/// </summary>
	public void SetModeFromType(string partType)
	{
		NamePanel.EquipMode newMode = default(NamePanel.EquipMode);
		switch (partType)
		{
		case "Feed":
			newMode = NamePanel.EquipMode.Feed;
			break;
		case "Barrel":
			newMode = NamePanel.EquipMode.Barrel;
			break;
		case "Body":
			newMode = NamePanel.EquipMode.Body;
			break;
		case "Accessory":
			newMode = NamePanel.EquipMode.Accessory;
			break;
		case "Skin":
			newMode = NamePanel.EquipMode.Style;
			break;
		}
		namePanel.SetMode(newMode);
	}

	/// <summary>
	/// Sets up the screen each time it is entered. It starts in weapon mode, but a pending
	/// best-part ID or bonus type in WeaponManager jumps straight into parts mode, and the request
	/// is cleared so it applies once. Populate and the model refresh come last so they see the
	/// final mode and selection.
	/// </summary>
	public override void Begin(MenuController menuController, int prevMode)
	{
		// Normalises the previous mode so the base class and GoFullScreen only ever see 28 or 1.
		if (prevMode != 28)
		{
			prevMode = 1;
		}
		oldPrevMode = prevMode;
		base.Begin(menuController, prevMode);
		InitWeaponCamera();
		// Places the camera before the scene camera is enabled. It still reads the previous
		// visit's currentMode, which is reset further down.
		UpdateWeaponCamera(WeaponManager.GetCraftingEditor().editingWeaponType, WeaponManager.GetCraftingEditor().editingPartType, currentMode == Mode.Weapon);
		NotifyIcon_Weapons.SetHasNewContent(false);
		RegisterEventListeners();
		InitMenuScene(menuController);
		AddButtonHandlers();
		iconPanel.Visibility = UIElement.VisibilityType.Hidden;
		ModalTopStripDialog.ShowBackButton(OnClickClose, true);
		goEquippedPrefabInstance.SetActive(false);
		currentMode = Mode.Weapon;
		ActivatePrevNextButtons();
		GoFullScreen(fullscreen: false);
		if (MonoSingletonAuto<WeaponManager>.Instance.bestPartExternalID != -1)
		{
			WeaponCraftPartCardDefinition weaponCraftPartCardDefinition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(MonoSingletonAuto<WeaponManager>.Instance.bestPartExternalID) as WeaponCraftPartCardDefinition;
			if (weaponCraftPartCardDefinition != null)
			{
				// Writes the best part straight into the crafting weapon's part map for its weapon
				// type, so the later refresh builds the model with that part selected.
				WeaponManager.CraftingWeapon craftingWeapon = WeaponManager.GetCraftingEditor().weaponTypeToCraftWeaponMap[MonoSingletonAuto<WeaponManager>.Instance.bestPartWeaponType];
				craftingWeapon.partTypeToCurrentPartMap[weaponCraftPartCardDefinition.partType] = weaponCraftPartCardDefinition.friendlyID;
				SetModeFromType(weaponCraftPartCardDefinition.partType);
				currentMode = Mode.Parts;
				ActivatePrevNextButtons();
				GoFullScreen(fullscreen: true);
			}
			// Cleared whether or not the definition was a part, so the request never repeats.
			MonoSingletonAuto<WeaponManager>.Instance.bestPartExternalID = -1;
		}
		else if (MonoSingletonAuto<WeaponManager>.Instance.selectBestBonusType != null)
		{
			SelectBestPart(MonoSingletonAuto<WeaponManager>.Instance.selectBestBonusType);
			MonoSingletonAuto<WeaponManager>.Instance.selectBestBonusType = null;
			currentMode = Mode.Parts;
			ActivatePrevNextButtons();
			GoFullScreen(fullscreen: true);
			// This path also starts a tutorial step. Parts mode is entered whatever SelectBestPart
			// returned.
			TutorialDialog.DoBuyWeaponPart();
		}
		Populate();
		RefreshWeapon_Async(setRotation: true);
		// Set to 5 so the idle spin is about to begin. Update keeps adding frame time from there.
		stationaryTimer = 5f;
		requestUseWeaponID = null;
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	/// <summary>
	/// Destroys the weapon models that the crafting editor built on the stages.
	/// </summary>
	public override void Shutdown(MenuController menuController)
	{
		WeaponManager.GetCraftingEditor().DestroyWeaponObjects();
	}

	/// <summary>
	/// Back button. From parts mode it reverts the slot to the equipped part and returns to weapon
	/// mode; from weapon mode it leaves the screen.
	/// </summary>
	private void OnClickClose(UIControl uiControl)
	{
		if (currentMode == Mode.Parts)
		{
			currentMode = Mode.Weapon;
			WeaponManager.GetCraftingEditor().SelectEquippedPart();
			ActivatePrevNextButtons();
			GoFullScreen(fullscreen: false);
			Populate();
			RefreshWeapon_Async();
		}
		else
		{
			MenuController.TransitionToPreviousMode();
		}
	}

	/// <summary>
	/// Restarts the equip timeline from time 0 and shows the current part name followed by the
	/// localised equipped label.
	/// </summary>
	public void PlayEquipTimeline(int partID)
	{
		equippedTimelineController.Time = 0f;
		if ((bool)equippedTextBlock)
		{
			equippedTextBlock.Text = WeaponManager.GetCraftingEditor().CurrentPartName() + " " + TextManager.Msg("BTN_Equipped");
		}
		goEquippedPrefabInstance.SetActive(true);
	}

	private TimelineEventCallbackData.ReturnType EquippedTimelineEventCallback(TimelineEventCallbackData cbData)
	{
		return TimelineEventCallbackData.ReturnType.Continue;
	}

	/// <summary>
	/// Resets the camera ease so it starts 12 units along x from the edited type's whole-view
	/// camera, with identity rotation, already at 0.5 progress. The camera therefore starts halfway
	/// and slides in from the side.
	/// </summary>
	public void InitWeaponCamera()
	{
		Vector3 position = weaponTypeToCameraMap[WeaponManager.GetCraftingEditor().editingWeaponType].wholeViewCamera.position;
		position.x += 12f;
		dampedCameraSourceRotation = Quaternion.identity;
		dampedCameraSourcePosition = position;
		dampedCameraTime = 0.5f;
	}

	/// <summary>
	/// Each frame recolours the part buttons, spins or settles the model while the editor is idle
	/// and the model exists, then eases the camera.
	/// </summary>
	public override void Update(MenuController menuController)
	{
		base.Update(menuController);
		if (namePanel != null)
		{
			SetPartButtonColours(namePanel.GetMode());
		}
		if (!WeaponManager.GetCraftingEditor().Busy())
		{
			GameObject weaponRoot = WeaponManager.GetCraftingEditor().GetWeaponRoot(WeaponManager.GetCraftingEditor().editingWeaponType);
			if (weaponRoot != null)
			{
				if (currentMode == Mode.Weapon || rotatePartCamera)
				{
					stationaryTimer += Time.deltaTime;
					Vector3 zero = Vector3.zero;
					// Idle spin: after 5 s the target x speed is 2t - 2.5, capped at 10. At t =
					// 5.5 the target is min(10, 8.5) = 8.5, and from t = 6.25 onward it stays at
					// 10.
					if (stationaryTimer > 5f)
					{
						zero.x = Mathf.Min(10f, stationaryTimer * 2f - 2.5f);
					}
					// Moves velocity 5 percent of the way to the target each frame, so drag
					// impulses decay and the idle spin ramps up smoothly. The rate is per frame,
					// not per second.
					velocity += (zero - velocity) * 0.05f;
					if (!mouseDragActive)
					{
						if (Input.GetMouseButtonDown(0))
						{
							Camera component = MenuController.GetSceneCamera(MenuController.CurrentPrimaryMenuScene());
							Ray ray = component.ScreenPointToRay(Input.mousePosition);
							RaycastHit hitInfo;
							// A drag only starts when the click ray, up to 1000 units long, hits
							// no collider.
							if (!Physics.Raycast(ray.origin, ray.direction, out hitInfo, 1000f))
							{
								mouseDragActive = true;
								previousMouseDragPos = Input.mousePosition;
								currentMouseDragPos = Input.mousePosition;
							}
						}
					}
					else if (Input.GetMouseButtonUp(0))
					{
						mouseDragActive = false;
					}
					else
					{
						stationaryTimer = 0f;
						currentMouseDragPos = Input.mousePosition;
						// Adds twice the mouse movement in pixels. A 10-pixel drag to the right
						// adds 20 to velocity.x, and the lines below turn that into spin about
						// world up.
						velocity += 2f * (currentMouseDragPos - previousMouseDragPos);
						previousMouseDragPos = currentMouseDragPos;
					}
					// The negated x turns a rightward drag into a negative angle about world up.
					// The y part tilts the model about world right.
					weaponRoot.transform.Rotate(Vector3.up, (0f - velocity.x) * Time.deltaTime, Space.World);
					weaponRoot.transform.Rotate(Vector3.right, velocity.y * Time.deltaTime, Space.World);
				}
				else
				{
					// Otherwise eases 10 percent per frame toward the same display pose that
					// ResetRotation sets.
					weaponRoot.transform.localRotation = Quaternion.Slerp(weaponRoot.transform.localRotation, Quaternion.Euler(new Vector3(320f, 40f, 45f)), 0.1f);
				}
			}
		}
		// Runs even while the editor is busy, so the camera keeps easing during a rebuild.
		UpdateWeaponCamera(WeaponManager.GetCraftingEditor().editingWeaponType, WeaponManager.GetCraftingEditor().editingPartType, currentMode == Mode.Weapon);
	}

	/// <summary>
	/// Shared by both panels. Weapon mode cycles weapon types, resets rotation and restarts the
	/// camera ease. Parts mode cycles parts in the current slot and plays that slot's switch sound.
	/// Populate runs at once, before the async model refresh finishes.
	/// </summary>
	private void OnClickPrevious(UIControl uiControl)
	{
		if (ignoreButtons)
		{
			return;
		}
		if (currentMode == Mode.Weapon)
		{
			WeaponManager.GetCraftingEditor().SelectPreviousWeapon();
			RefreshWeapon_Async(setRotation: true);
			InitWeaponCamera();
		}
		else
		{
			WeaponManager.GetCraftingEditor().SelectPreviousPart();
			PlaySwitchPartAudio();
			RefreshWeapon_Async();
		}
		Populate();
	}

	/// <summary>
	/// Same as OnClickPrevious, but moves forward.
	/// </summary>
	private void OnClickNext(UIControl uiControl)
	{
		if (ignoreButtons)
		{
			return;
		}
		if (currentMode == Mode.Weapon)
		{
			WeaponManager.GetCraftingEditor().SelectNextWeapon();
			RefreshWeapon_Async(setRotation: true);
			InitWeaponCamera();
		}
		else
		{
			WeaponManager.GetCraftingEditor().SelectNextPart();
			PlaySwitchPartAudio();
			RefreshWeapon_Async();
		}
		Populate();
	}

	public void OnClickAction(UIControl uiControl)
	{
		if (ignoreButtons)
		{
			return;
		}
		// Acts on the action that the last Populate chose.
		switch (currentAction)
		{
		case ActionMode.Edit:
			// Edit enters parts mode on the slot the name panel already holds.
			if (currentMode == Mode.Weapon)
			{
				SetPartMode(namePanel.GetMode());
				Populate();
			}
			break;
		case ActionMode.Equip:
		{
			int partID = WeaponManager.GetCraftingEditor().CurrentPartExternalID();
			MetaCard metaCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard(partID);
			// Equip only proceeds when the profile owns the card.
			if (metaCard != null)
			{
				Fabric.EventManager.Instance.PostEvent("Hud/AssignWeapon", Fabric.EventAction.PlaySound);
				// Commits against requestUseWeaponID when it is set, otherwise against the
				// profile's current weapon.
				MetaID weaponID = (!(requestUseWeaponID == null)) ? requestUseWeaponID : MonoSingletonAuto<ProfileManager>.Instance.GetWeapon();
				// The callback plays the equip timeline and repopulates even when the server
				// reports an error, then passes the error to the shared server error handler.
				WeaponManager.GetCraftingEditor().EditingWeapon().CommitToProfile(weaponID, partID, delegate(bool error)
				{
					PlayEquipTimeline(partID);
					Populate();
					if (error)
					{
						ServerErrorHandler.ProcessServerError();
					}
					return true;
				});
			}
			break;
		}
		case ActionMode.BuyCash:
		case ActionMode.BuyGold:
		case ActionMode.BuyToken:
		{
			// The part and action buttons stay disabled until a reply arrives. The cancel branch
			// below and a successful coroutine run turn them back on.
			detailsPanel.buttonAction.DisableButton();
			buttonBody.DisableButton();
			buttonClip.DisableButton();
			buttonSpecial.DisableButton();
			buttonStyle.DisableButton();
			buttonTrigger.DisableButton();
			int partID = WeaponManager.GetCraftingEditor().CurrentPartExternalID();
			List<PurchaseItem> purchase = MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItemsByCardIDAndContext(partID, "weapon");
			if (purchase != null)
			{
				// On no error, starts the server purchase as a coroutine on the MenuController. On
				// error, logs a Cancelled analytics event and restores the buttons.
				ServerDataManager.ServerResponseDel serverResponseDel = delegate(bool error)
				{
					if (!error)
					{
						MonoSingleton<MenuController>.Instance.StartCoroutine(PurchaseWeaponPart_Async(purchase[0], partID));
					}
					else
					{
						OnClickPurchaseWeaponPartAnalytics(purchase[0], AnalyticsDataManager.ItemPurchaseErrorCodes.Cancelled);
						detailsPanel.buttonAction.EnableButton();
						buttonBody.EnableButton();
						buttonClip.EnableButton();
						buttonSpecial.EnableButton();
						buttonStyle.EnableButton();
						buttonTrigger.EnableButton();
					}
				};
				// Charges the first shop entry's Discount cost in the currency that matches the
				// action.
				if (currentAction == ActionMode.BuyGold)
				{
					MenuMode_Helpers.AttemptPurchaseWithGold(purchase[0].DiscountGoldCost, serverResponseDel, null);
				}
				else if (currentAction == ActionMode.BuyCash)
				{
					MenuMode_Helpers.AttemptPurchaseWithCash(purchase[0].DiscountCashCost, serverResponseDel);
				}
				else
				{
					MenuMode_Helpers.AttemptPurchaseWithToken(purchase[0].DiscountTokenCost, serverResponseDel);
				}
			}
			else
			{
				// With no shop entry nothing is bought, and the buttons come back at once.
				detailsPanel.buttonAction.EnableButton();
				buttonBody.EnableButton();
				buttonClip.EnableButton();
				buttonSpecial.EnableButton();
				buttonStyle.EnableButton();
				buttonTrigger.EnableButton();
			}
			break;
		}
		case ActionMode.Equipped:
		case ActionMode.None:
		case ActionMode.Owned:
		case ActionMode.SoldOut:
		default:
			break;
		}
	}

	public void ActivatePrevNextButtons()
	{
		// Arrows are disabled and their images hidden only in weapon mode with fewer than two
		// available weapon types. Parts mode always allows them.
		bool disabled = currentMode == Mode.Weapon && MetaConstsManager.metaConsts.availableWeaponTypes.Length < 2;
		namePanel.uiButtonNext.Disabled = disabled;
		namePanel.uiButtonPrev.Disabled = disabled;
		namePanel.uiImageNext.Visibility = ((!disabled) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
		namePanel.uiImagePrev.Visibility = ((!disabled) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
	}

	/// <summary>
	/// Reports a part purchase to analytics. The server error text is attached only for Rejected,
	/// and the spent amounts come from MenuMode_Helpers' cached values.
	/// </summary>
	private void OnClickPurchaseWeaponPartAnalytics(PurchaseItem item, AnalyticsDataManager.ItemPurchaseErrorCodes errorCode)
	{
		string reason = ((errorCode != AnalyticsDataManager.ItemPurchaseErrorCodes.Rejected) ? string.Empty : MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString());
		MonoSingletonAuto<AnalyticsDataManager>.Instance.PlayerPurchasesItem(errorCode, reason, "Weapon_Part", item.id, 1, MenuMode_Helpers.cachedPurchaseCost_CashSpent, MenuMode_Helpers.cachedPurchaseCost_GoldSpent, MenuMode_Helpers.cachedPurchaseCost_TokenSpent, MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("upgradeWeapon"));
	}

	/// <summary>
	/// Waits for the purchase by polling a flag once per frame, then logs success. If the profile
	/// now holds the part, it is committed the same way as Equip and waited on a second time. After
	/// both succeed, or when no card is found, it repopulates and re-enables the buttons.
	/// </summary>
	private IEnumerator PurchaseWeaponPart_Async(PurchaseItem item, int partID)
	{
		bool responseComplete = false;
		bool responseError = false;
		MonoSingletonAuto<AnalyticsDataManager>.Instance.PrepareForEvents();
		MonoSingletonAuto<ProfileManager>.Instance.RequestPurchaseItem(item.id, delegate(bool error)
		{
			responseError = error;
			responseComplete = true;
		});
		while (!responseComplete)
		{
			yield return null;
		}
		if (responseError)
		{
			ServerErrorHandler.ProcessServerError();
			yield break;
		}
		OnClickPurchaseWeaponPartAnalytics(item, AnalyticsDataManager.ItemPurchaseErrorCodes.Ok);
		MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.FindCard(partID);
		if (card != null)
		{
			// The flag is reused for the second request, so it must be cleared before
			// CommitToProfile is called.
			responseComplete = false;
			MetaID weaponID = (!(requestUseWeaponID == null)) ? requestUseWeaponID : MonoSingletonAuto<ProfileManager>.Instance.GetWeapon();
			WeaponManager.GetCraftingEditor().EditingWeapon().CommitToProfile(weaponID, partID, delegate(bool error)
			{
				PlayEquipTimeline(partID);
				responseComplete = true;
				responseError = error;
				return true;
			});
			while (!responseComplete)
			{
				yield return null;
			}
			if (responseError)
			{
				ServerErrorHandler.ProcessServerError();
				yield break;
			}
		}
		Populate();
		buttonBody.EnableButton();
		buttonClip.EnableButton();
		buttonSpecial.EnableButton();
		buttonStyle.EnableButton();
		buttonTrigger.EnableButton();
		detailsPanel.buttonAction.EnableButton();
	}

	/// <summary>
	/// Redraws both panels. In parts mode it also shows the icon grid and sizes the progress bar,
	/// then updates the tutorial arrow.
	/// </summary>
	private void Populate()
	{
		namePanel.Populate();
		detailsPanel.Populate();
		iconPanel.Visibility = ((currentMode != 0) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden);
		if (currentMode != 0)
		{
			WeaponManager.GetCraftingEditor().GetPartCounts(out var validPartCount, out var partCount);
			// Three star columns: the parts before, a one-unit marker, and the rest. With 3 valid
			// parts out of 8 the widths are 3, 1 and 8 - 1 - 3 = 4.
			uiBorderProgressSlider.ColumnDefinitions[0].Width = new UIGridLength(validPartCount, UIGridUnitType.Star);
			uiBorderProgressSlider.ColumnDefinitions[1].Width = new UIGridLength(1f, UIGridUnitType.Star);
			uiBorderProgressSlider.ColumnDefinitions[2].Width = new UIGridLength(partCount - 1 - validPartCount, UIGridUnitType.Star);
			// Layout and mesh are invalidated so the new column widths take effect.
			uiBorderProgressSlider.InvalidateArrange();
			uiBorderProgressSlider.InvalidateMeasure();
			uiBorderProgressSlider.InvalidateMesh();
		}
		DoTutorialArrow();
	}

	/// <summary>
	/// Acts only when the tutorial names a focus part card (non-zero). It picks a step from
	/// ownership, affordability, mode, slot and the current part's external ID, then points the
	/// arrow at the matching control. When flag is set it points at the back button, except in the
	/// debug branch.
	/// </summary>
	private void DoTutorialArrow()
	{
		bool flag = false;
		int focusOn_Weapons = UITutorialArrowHelpers.GetFocusOn_Weapons();
		if (focusOn_Weapons != 0)
		{
			if (MonoSingletonAuto<WeaponManager>.Instance.AlreadyEquippedTutorialWeapon() || UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectCloseEdit || UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectCloseWeapon || UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectJob)
			{
				flag = true;
			}
			else
			{
				MetaCard metaCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard(focusOn_Weapons);
				bool flag2;
				// flag2 is set when the target part is neither owned nor affordable in cash. The
				// check compares CashCost with the profile's cash.
				if (metaCard == null)
				{
					flag2 = true;
					List<PurchaseItem> purchaseItemsByCardIDAndContext = MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItemsByCardIDAndContext(focusOn_Weapons, "weapon");
					if (purchaseItemsByCardIDAndContext != null && purchaseItemsByCardIDAndContext[0].CanBuyWithCash && MonoSingletonAuto<ProfileManager>.Instance.Cash() >= purchaseItemsByCardIDAndContext[0].CashCost)
					{
						flag2 = false;
					}
				}
				else
				{
					flag2 = false;
				}
				if (flag2)
				{
					flag = true;
				}
				else if (currentMode == Mode.Weapon)
				{
					// Compared with the literal "Automatic": any other type sends the player to
					// Next, and that type goes to Edit.
					if (WeaponManager.GetCraftingEditor().editingWeaponType != "Automatic")
					{
						UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectNext;
					}
					else
					{
						UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectEdit;
					}
				}
				else if (namePanel.GetMode() != NamePanel.EquipMode.Barrel)
				{
					UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectBarrel;
				}
				else if (WeaponManager.GetCraftingEditor().CurrentPartExternalID() < focusOn_Weapons)
				{
					UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectNext;
				}
				else if (WeaponManager.GetCraftingEditor().CurrentPartExternalID() > focusOn_Weapons)
				{
					UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectPrev;
				}
				else
				{
					UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectBuy;
				}
			}
			if (flag)
			{
				if (currentMode == Mode.Parts)
				{
					if (MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial && (int)UITutorialArrowHelpers.tutorialType < 28)
					{
						TutorialDialog.DoWeaponTutorial_NextJob();
					}
					else
					{
						UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectCloseEdit;
					}
				}
				else
				{
					UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectCloseWeapon;
				}
			}
			// Tutorial types not listed leave the arrow as it is. None removes the arrow and
			// consumes "upgradeWeapon".
			switch (UITutorialArrowHelpers.tutorialType)
			{
			case UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectEdit:
				UITutorialArrow.Track(detailsPanel.uiButtonAction, UITutorialArrow.Position.AboveLeft, UITutorialArrow.ZTrack.Relative, 20);
				break;
			case UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectBarrel:
				UITutorialArrow.Track(uiButtonTrigger, UITutorialArrow.Position.Above, UITutorialArrow.ZTrack.Relative, 10);
				break;
			case UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectNext:
				UITutorialArrow.Track(namePanel.uiButtonNext, UITutorialArrow.Position.Left, UITutorialArrow.ZTrack.Relative, 10);
				break;
			case UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectPrev:
				UITutorialArrow.Track(namePanel.uiButtonPrev, UITutorialArrow.Position.Right, UITutorialArrow.ZTrack.Relative, 10);
				break;
			case UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectBuy:
				UITutorialArrow.Track(detailsPanel.uiButtonAction, UITutorialArrow.Position.AboveLeft, UITutorialArrow.ZTrack.Relative, 20);
				break;
			case UITutorialArrowHelpers.TutorialType.UpgradeWeapon_NextJob:
			case UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectCloseEdit:
			case UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectCloseWeapon:
				UITutorialArrow.Track(ModalTopStripDialog.GetUIBackButton(), UITutorialArrow.Position.Left, UITutorialArrow.ZTrack.Relative, 10);
				break;
			case UITutorialArrowHelpers.TutorialType.None:
				UITutorialArrow.Remove();
				MonoSingletonAuto<TutorialEventManager>.Instance.Consume("upgradeWeapon");
				break;
			}
		}
	}

	/// <summary>
	/// When the edited type's Common base is complete (count 0 or less), the selection reverts to
	/// the equipped parts. A pending weapon switch is then sent without waiting for the reply, and
	/// the handlers and strips are taken down.
	/// </summary>
	public override void End(MenuController menuController, int nextMode)
	{
		_ = MenuController.GetSceneCamera(modeScene);
		int num = MonoSingletonAuto<ProfileManager>.Instance.HasCompleteBaseWeapon(WeaponManager.GetCraftingEditor().editingWeaponType, "Common");
		if (num <= 0)
		{
			WeaponManager.GetCraftingEditor().SelectEquippedPart();
		}
		// Only asks the server when a request ID exists and differs from the current weapon.
		// Errors go to the shared handler.
		if (requestUseWeaponID != null && MonoSingletonAuto<ProfileManager>.Instance.GetWeapon() != requestUseWeaponID)
		{
			MonoSingletonAuto<ProfileManager>.Instance.RequestUseWeapon(requestUseWeaponID, delegate(bool error)
			{
				if (error)
				{
					ServerErrorHandler.ProcessServerError();
				}
			});
		}
		ModalTopStripDialog.HideBackButton();
		GoFullScreen(fullscreen: false);
		RemoveButtonHandlers();
		RemoveEventListeners();
		// Advances the tutorial from the close-weapon step to the job step on leaving.
		if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("upgradeWeapon") && UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectCloseWeapon)
		{
			UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.UpgradeWeapon_SelectJob;
		}
		NotifyIcon_Weapons.SetHasNewContent(false);
	}

	/// <summary>
	/// Full screen and the 28 entry case hide the bottom strip and set the grid's bottom margin to
	/// 0. Otherwise the strip is shown and the margin is set back to 154.
	/// </summary>
	public void GoFullScreen(bool fullscreen)
	{
		if (fullscreen)
		{
			ModalBottomStripDialog.Disable();
			uiGridWeaponScreen.Margin.bottom = 0;
		}
		else if (oldPrevMode == 28)
		{
			ModalBottomStripDialog.Disable();
			uiGridWeaponScreen.Margin.bottom = 0;
		}
		else
		{
			ModalBottomStripDialog.Enable();
			uiGridWeaponScreen.Margin.bottom = 154;
		}
	}

	/// <summary>
	/// Blocks clicks on this screen and both strips, then has the crafting editor rebuild the model
	/// asynchronously on the MenuController, and the callback lifts the block. With setRotation the
	/// pose is reset both before and after the rebuild, so the new model also starts in the display
	/// pose.
	/// </summary>
	public void RefreshWeapon_Async(bool setRotation = false)
	{
		ignoreButtons = true;
		ModalBottomStripDialog.SetIgnoreButtons(true);
		ModalTopStripDialog.SetIgnoreButtons(true);
		ResetRotation(setRotation);
		WeaponManager.GetCraftingEditor().Refresh_Async(MonoSingleton<MenuController>.Instance, delegate
		{
			ignoreButtons = false;
			ModalBottomStripDialog.SetIgnoreButtons(false);
			ModalTopStripDialog.SetIgnoreButtons(false);
			ResetRotation(setRotation);
			// Rifle-only adjustment: each part object whose name contains "Body_" has its local
			// position set to z = -0.175.
			if (WeaponManager.GetCraftingEditor().editingWeaponType == "Rifle")
			{
				WeaponManager.CraftingWeapon craftingWeapon = WeaponManager.GetCraftingEditor().weaponTypeToCraftWeaponMap[WeaponManager.GetCraftingEditor().editingWeaponType];
				if (craftingWeapon != null && craftingWeapon.weaponRoot != null)
				{
					MetaWeaponPart[] componentsInChildren = craftingWeapon.weaponRoot.GetComponentsInChildren<MetaWeaponPart>();
					if (componentsInChildren != null)
					{
						MetaWeaponPart[] array = componentsInChildren;
						foreach (MetaWeaponPart metaWeaponPart in array)
						{
							if (metaWeaponPart.transform.gameObject.name.Contains("Body_"))
							{
								metaWeaponPart.transform.localPosition = new Vector3(0f, 0f, -0.175f);
							}
						}
					}
				}
			}
			// When the Common base of this type is complete, stores the internal ID of the
			// matching owned base card. With several matches the last one wins.
			int num = MonoSingletonAuto<ProfileManager>.Instance.HasCompleteBaseWeapon(WeaponManager.GetCraftingEditor().editingWeaponType, "Common");
			if (num <= 0)
			{
				MetaCard[] array2 = MonoSingletonAuto<ProfileManager>.Instance.WeaponBaseCards();
				foreach (MetaCard metaCard in array2)
				{
					if ((MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(metaCard.externalID) as WeaponBaseCardDefinition).type == WeaponManager.GetCraftingEditor().editingWeaponType)
					{
						requestUseWeaponID = metaCard.internalID;
					}
				}
			}
			return true;
		});
	}

	/// <summary>
	/// Applies the fixed display pose (320, 40, 45 degrees) to the edited weapon's root. Does
	/// nothing without setRotation or a model.
	/// </summary>
	public void ResetRotation(bool setRotation = false)
	{
		if (setRotation)
		{
			WeaponManager.CraftingWeapon craftingWeapon = WeaponManager.GetCraftingEditor().weaponTypeToCraftWeaponMap[WeaponManager.GetCraftingEditor().editingWeaponType];
			if (craftingWeapon != null && craftingWeapon.weaponRoot != null)
			{
				craftingWeapon.weaponRoot.transform.localRotation = Quaternion.Euler(new Vector3(320f, 40f, 45f));
			}
		}
	}

	/// <summary>
	/// Called in Begin after Awake has bound the buttons. RemoveButtonHandlers undoes it in End, so
	/// the two must stay paired.
	/// </summary>
	private void AddButtonHandlers()
	{
		buttonBody.InstallEventHandlers();
		buttonClip.InstallEventHandlers();
		buttonSpecial.InstallEventHandlers();
		buttonStyle.InstallEventHandlers();
		buttonTrigger.InstallEventHandlers();
		namePanel.InstallEventHandlers();
		detailsPanel.InstallEventHandlers();
	}

	private void RemoveButtonHandlers()
	{
		buttonBody.RemoveEventHandlers();
		buttonClip.RemoveEventHandlers();
		buttonSpecial.RemoveEventHandlers();
		buttonStyle.RemoveEventHandlers();
		buttonTrigger.RemoveEventHandlers();
		namePanel.RemoveEventHandlers();
		detailsPanel.RemoveEventHandlers();
	}

	/// <summary>
	/// Highlights the button for the given slot. Button names differ from slot names: Clip is Feed,
	/// Special is Accessory and Trigger is Barrel.
	/// </summary>
	private void SetPartButtonColours(NamePanel.EquipMode mode)
	{
		buttonBody.SetImageColour((mode == NamePanel.EquipMode.Body) ? selectedColour : unselectedColour);
		buttonClip.SetImageColour((mode == NamePanel.EquipMode.Feed) ? selectedColour : unselectedColour);
		buttonSpecial.SetImageColour((mode == NamePanel.EquipMode.Accessory) ? selectedColour : unselectedColour);
		buttonTrigger.SetImageColour((mode == NamePanel.EquipMode.Barrel) ? selectedColour : unselectedColour);
		buttonStyle.SetImageColour((mode == NamePanel.EquipMode.Style) ? selectedColour : unselectedColour);
		uiTextBody.FontColour = ((mode == NamePanel.EquipMode.Body) ? selectedColour : unselectedTextColour);
		uiTextClip.FontColour = ((mode == NamePanel.EquipMode.Feed) ? selectedColour : unselectedTextColour);
		uiTextSpecial.FontColour = ((mode == NamePanel.EquipMode.Accessory) ? selectedColour : unselectedTextColour);
		uiTextTrigger.FontColour = ((mode == NamePanel.EquipMode.Barrel) ? selectedColour : unselectedTextColour);
		uiTextStyle.FontColour = ((mode == NamePanel.EquipMode.Style) ? selectedColour : unselectedTextColour);
	}

	/// <summary>
	/// From weapon mode it enters parts mode on the given slot. In parts mode, choosing a different
	/// slot reverts to the equipped part, refreshes the model and then switches slot; choosing the
	/// same slot only repopulates.
	/// </summary>
	private void SetPartMode(NamePanel.EquipMode newMode)
	{
		if (currentMode == Mode.Weapon)
		{
			namePanel.SetMode(newMode);
			currentMode = Mode.Parts;
			ActivatePrevNextButtons();
			GoFullScreen(fullscreen: true);
		}
		else if (currentMode == Mode.Parts)
		{
			// Reverting before the switch drops a part that was browsed but not committed.
			if (namePanel.GetMode() != newMode)
			{
				WeaponManager.GetCraftingEditor().SelectEquippedPart();
				RefreshWeapon_Async();
				namePanel.SetMode(newMode);
			}
		}
		Populate();
		SetPartButtonColours(newMode);
	}

	private void OnClickBody(UIControl uiControl)
	{
		if (!ignoreButtons)
		{
			SetPartMode(NamePanel.EquipMode.Body);
		}
	}

	private void OnClickClip(UIControl uiControl)
	{
		if (!ignoreButtons)
		{
			SetPartMode(NamePanel.EquipMode.Feed);
		}
	}

	private void OnClickSpecial(UIControl uiControl)
	{
		if (!ignoreButtons)
		{
			SetPartMode(NamePanel.EquipMode.Accessory);
		}
	}

	private void OnClickStyle(UIControl uiControl)
	{
		if (!ignoreButtons)
		{
			SetPartMode(NamePanel.EquipMode.Style);
		}
	}

	private void OnClickTrigger(UIControl uiControl)
	{
		if (!ignoreButtons)
		{
			SetPartMode(NamePanel.EquipMode.Barrel);
		}
	}

	/// <summary>
	/// Re-selects the current slot, which in parts mode only repopulates.
	/// </summary>
	private void OnClickBack(UIControl uiControl)
	{
		if (!ignoreButtons && currentMode == Mode.Parts)
		{
			SetPartMode(namePanel.GetMode());
		}
	}

	/// <summary>
	/// Picks a sound by editingPartType. Skin and any other type play nothing.
	/// </summary>
	private void PlaySwitchPartAudio()
	{
		string text = string.Empty;
		switch (WeaponManager.GetCraftingEditor().editingPartType)
		{
		case "Barrel":
			text = "Hud/CraftGun_Switch_Barrel";
			break;
		case "Body":
			text = "Hud/CraftGun_Switch_Body";
			break;
		case "Feed":
			text = "Hud/CraftGun_Switch_Clip";
			break;
		case "Accessory":
			text = "Hud/CraftGun_Switch_Sight";
			break;
		}
		if (text != string.Empty)
		{
			Fabric.EventManager.Instance.PostEvent(text, Fabric.EventAction.PlaySound);
		}
	}

	/// <summary>
	/// For each weapon type except "None", finds its stage under "CraftWeaponCameras", one child
	/// per part type and the "Whole" view. It then spreads the stages on a circle of radius 128
	/// around the origin in the XZ plane. With 4 types each stage is TWOPI/4 further round, and the
	/// first, at angle 0, sits at (0, 0, 128).
	/// </summary>
	private void EnumerateWeaponCameras(GameObject root)
	{
		IList<string> list = EnumHelper.EnumNames(typeof(CraftWeaponTypes));
		IList<string> list2 = EnumHelper.EnumNames(typeof(CraftWeaponPartTypes));
		Transform transform = Helper.FindInChildren<Transform>(root, "CraftWeaponCameras");
		foreach (string item in list)
		{
			if (!(item == "None"))
			{
				Transform transform2 = Helper.FindInChildren(transform, item);
				WeaponPartCameras weaponPartCameras = new WeaponPartCameras();
				weaponPartCameras.stageTransform = transform2.transform;
				foreach (string item2 in list2)
				{
					weaponPartCameras.partTypeToCameraMap[item2] = Helper.FindInChildren<Transform>(transform2.gameObject, item2);
				}
				weaponPartCameras.wholeViewCamera = Helper.FindInChildren<Transform>(transform2.gameObject, "Whole");
				weaponTypeToCameraMap[item] = weaponPartCameras;
			}
		}
		float num = 0f;
		// Stages are placed in the dictionary's enumeration order.
		float num2 = weaponTypeToCameraMap.Values.Count;
		float num3 = ZALVATIA.Math.TWOPI / num2;
		float num4 = 128f;
		foreach (WeaponPartCameras value in weaponTypeToCameraMap.Values)
		{
			value.stageTransform.position = new Vector3(Mathf.Sin(num) * num4, 0f, Mathf.Cos(num) * num4);
			num += num3;
		}
		weaponCamera = Helper.FindInChildren<Camera>(root, "CraftWeaponCamera");
	}

	/// <summary>
	/// Hands each stage to the crafting editor, which builds that type's model there.
	/// </summary>
	private void SetWeaponStages()
	{
		foreach (KeyValuePair<string, WeaponPartCameras> item in weaponTypeToCameraMap)
		{
			WeaponManager.GetCraftingEditor().SetWeaponStage(item.Key, item.Value.stageTransform.gameObject);
		}
	}

	/// <summary>
	/// Restarts the ease from the camera's current local pose.
	/// </summary>
	private void BeginCameraTransition()
	{
		dampedCameraTime = 0f;
		dampedCameraSourceRotation = weaponCamera.transform.localRotation;
		dampedCameraSourcePosition = weaponCamera.transform.localPosition;
	}

	/// <summary>
	/// Lerps the camera from the saved start pose to the whole-view camera's world pose by
	/// dampedCameraTime. Unknown weapon types leave the camera as it is.
	/// </summary>
	private void UpdateWeaponCamera(string weaponType, string partType, bool weaponMode)
	{
		if (weaponTypeToCameraMap.TryGetValue(weaponType, out var value))
		{
			Transform transform = null;
			if (transform == null)
			{
				transform = value.wholeViewCamera;
			}
			Transform transform2 = weaponCamera.transform;
			if (transform != null)
			{
				transform2.localPosition = Vector3.Lerp(dampedCameraSourcePosition, transform.position, dampedCameraTime);
				transform2.localRotation = Quaternion.Lerp(dampedCameraSourceRotation, transform.rotation, dampedCameraTime);
			}
			// The step is 0.15 per 60 Hz frame, clamped to 0.1, so at 60 fps each frame closes 10
			// percent of the gap. From 0.5 it goes to 0.55, then 0.595, approaching 1 without
			// reaching it.
			float num = 0.15f * (60f * Time.deltaTime);
			num = Mathf.Clamp(num, 0f, 0.1f);
			dampedCameraTime += (1f - dampedCameraTime) * num;
		}
	}

	/// <summary>
	/// Draws the menu controller's debug menu for the main menu mode.
	/// </summary>
	public void PerformOnGUI()
	{
		MenuController.OnGUI_TestDebugMenu(MenuController.MenuModes.mainMenu);
	}

	/// <summary>
	/// Makes this scene's camera the only enabled one, clearing depth only, and points the UI root
	/// at it. It then fills both panels once, still with the previous visit's currentMode.
	/// </summary>
	private void InitMenuScene(MenuController menuController)
	{
		MenuController.DisableAllCameras();
		Camera sceneCamera = MenuController.GetSceneCamera(modeScene);
		sceneCamera.clearFlags = CameraClearFlags.Depth;
		sceneCamera.enabled = true;
		MenuController.SetUIRootCamera(modeScene);
		detailsPanel.Populate();
		namePanel.Populate();
	}

	private void RegisterEventListeners()
	{
	}

	private void RemoveEventListeners()
	{
	}

	/// <summary>
	/// The single scene this mode needs.
	/// </summary>
	protected override string[] DoEnumerateScenes()
	{
		return new string[1] { modeScene };
	}
}
