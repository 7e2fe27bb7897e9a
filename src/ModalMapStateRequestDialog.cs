/*
 * Popup for a tribute chest that a map plot has requested.
 */
using System;
using UnityEngine;

public class ModalMapStateRequestDialog : ModalDialogBase
{
	public static ModalMapStateRequestDialog FindDialogObject(string dlgName)
	{
		return ModalDialog.FindDialogObject<ModalMapStateRequestDialog>(dlgName);
	}

	public void InvokeDialog(MetaChest chest)
	{
		throw new NotImplementedException();
	}
}
