/*
 * Declares a modal dialog type with no members beyond an empty constructor.
 */
using UnityEngine;

public sealed class ModalSpecialPurchaseDialog : ModalDialogBase
{
    public ModalSpecialPurchaseDialog()
	{
	}
}
