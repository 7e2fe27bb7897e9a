/*
 * Popup for a tribute chest that a map plot has requested.
 */
using System;
using UnityEngine;

public class ModalMapStateRequestDialog : ModalDialogBase
{
	/// <summary>
	/// Kept so that Accept or Dismiss sends this chest's ID.
	/// </summary>
	private MetaChest requestChest;

	public static ModalMapStateRequestDialog FindDialogObject(string dlgName)
	{
		return ModalDialog.FindDialogObject<ModalMapStateRequestDialog>(dlgName);
	}

	public void InvokeDialog(MetaChest chest)
	{
		FindDialogRoot();
		requestChest = chest;

		// The rewards that the tribute gives, each "friendlyID:amount".
		string rewardsText = string.Empty;
		foreach (string reward in chest.Rewards)
		{
			// For example, "id:5" adds the title of card id followed by " x5" and a newline.
			string[] pair = reward.Split(':');
			rewardsText += MonoSingletonAuto<CardDefinitionManager>.Instance.CardTitleText(pair[0]) + " x" + pair[1] + "\n";
		}
		// The trailing newline is trimmed; a chest with no rewards leaves the block empty.
		Helper.FindInChildren<UITextBlock>(gameObject, "TextBlock: Rewards").Text = rewardsText.TrimEnd('\n');

		UIButton buttonAccept = Helper.FindInChildren<UIButton>(gameObject, "Button: Accept");
		// Dropping earlier handlers keeps one Accept and one Dismiss handler across reopenings.
		buttonAccept.ResetAllEvents();
		buttonAccept.onReleaseEvent += OnClickAccept;
		UIButton buttonDismiss = Helper.FindInChildren<UIButton>(gameObject, "Button: Dismiss");
		buttonDismiss.ResetAllEvents();
		buttonDismiss.onReleaseEvent += OnClickDismiss;

		uiDialogRoot.Modal = true;
		ShowDialog(true);
		uiDialogRoot.ForceUpdate();
	}

	private void OnClickAccept(UIControl uiControl)
	{
		CloseWithRequest(MonoSingletonAuto<ProfileManager>.Instance.RequestChestCollect);
	}

	private void OnClickDismiss(UIControl uiControl)
	{
		CloseWithRequest(MonoSingletonAuto<ProfileManager>.Instance.RequestChestDismiss);
	}

	private void CloseWithRequest(Action<int, ServerDataManager.ServerResponseDel> request)
	{
		// Hides the dialog before the request goes out and shows the server wait dialog with -1 as
		// given; the wait dialog closes when the server answers, and an error is handed to
		// ServerErrorHandler.
		ShowDialog(false);
		uiDialogRoot.Modal = false;
		UIHelper.ShowServerWaitDialog(-1f);
		request(requestChest.ID, delegate(bool errorOccurred)
		{
			UIHelper.DismissServerWaitDialog();
			if (errorOccurred)
			{
				ServerErrorHandler.ProcessServerError();
			}
		});
	}
}
