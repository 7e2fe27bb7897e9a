/*
 * Popup that shows the cards just awarded, either generic rewards or the rewards of a property;
 * the callback runs when the player closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModalCardRewardDialog : ModalDialogBase
{
	private List<XUICard> rewardUICards = new List<XUICard>();
	private Action onDialogClosed;

	public static ModalCardRewardDialog FindDialogObject(string dlgName)
	{
		return ModalDialog.FindDialogObject<ModalCardRewardDialog>(dlgName);
	}

	/// <summary>
	/// Both entry points share InvokeDialog and differ only in name.
	/// </summary>
	public void InvokeDialog_Generic(List<MetaCard> rewardCards, Action onClosed)
	{
		InvokeDialog(rewardCards, onClosed);
	}

	public void InvokeDialog_Property(List<MetaCard> rewardCards, Action onClosed)
	{
		InvokeDialog(rewardCards, onClosed);
	}

	private void InvokeDialog(List<MetaCard> rewardCards, Action onClosed)
	{
		FindDialogRoot();
		// Kept so that OnClickClose runs it once when the player closes the dialog.
		onDialogClosed = onClosed;

		// One reward card under the card holder for each card awarded.
		GameObject cardHolder = Helper.FindInChildren(gameObject, "CardHolder");
		foreach (MetaCard card in rewardCards)
		{
			// Cards are shown by friendly ID, converted from each card's external ID.
			string friendlyID = MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(card.ExternalID);
			XUICard uiCard = new XUICard();
			uiCard.Bind(uiCard.CreateRewardCard(cardHolder.transform, friendlyID, true), false);
			uiCard.Populate(friendlyID);
			rewardUICards.Add(uiCard);
		}

		UIButton buttonClose = Helper.FindInChildren<UIButton>(gameObject, "Button: Close");
		// Dropping the handlers from an earlier opening means OnClickClose is attached only once.
		buttonClose.ResetAllEvents();
		buttonClose.onReleaseEvent += OnClickClose;

		uiDialogRoot.Modal = true;
		ShowDialog(true);
		uiDialogRoot.ForceUpdate();
		// Pushed so the device back button closes the dialog; OnClickClose pops it again.
		MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(OnAndroidBackButton);
	}

	private void OnAndroidBackButton()
	{
		OnClickClose(null);
	}

	private void OnClickClose(UIControl uiControl)
	{
		MonoSingleton<MenuController>.Instance.PopBackButtonDelegate(OnAndroidBackButton);
		foreach (XUICard uiCard in rewardUICards)
		{
			GameObject cardObject = uiCard.GetObject();
			uiCard.CleanUp();
			Destroy(cardObject);
		}
		// Cleared so a reopened dialog starts with no old cards.
		rewardUICards.Clear();

		ShowDialog(false);
		uiDialogRoot.Modal = false;

		if (onDialogClosed != null)
		{
			// Cleared before the call, so the callback runs once; a callback that reopens the
			// dialog keeps its new handler.
			Action onClosed = onDialogClosed;
			onDialogClosed = null;
			onClosed();
		}
	}
}
