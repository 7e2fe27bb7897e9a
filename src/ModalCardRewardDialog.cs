/*
 * Popup that shows the cards just awarded, either generic rewards or the rewards of a property;
 * the callback runs when the player closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModalCardRewardDialog : ModalDialogBase
{
	public static ModalCardRewardDialog FindDialogObject(string dlgName)
	{
		return ModalDialog.FindDialogObject<ModalCardRewardDialog>(dlgName);
	}

	public void InvokeDialog_Generic(List<MetaCard> rewardCards, Action onClosed)
	{
		throw new NotImplementedException();
	}

	public void InvokeDialog_Property(List<MetaCard> rewardCards, Action onClosed)
	{
		throw new NotImplementedException();
	}
}
