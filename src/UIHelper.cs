/*
 * The server wait dialog (static, used everywhere) and the full-screen fader that modal dialogs
 * put behind themselves (instance, reached through MenuController.UIHelper).
 */
using System;

public class UIHelper
{
	public static void ShowServerWaitDialog()
	{
		throw new NotImplementedException();
	}

	public static void ShowServerWaitDialog(float visibilityDelaySecs)
	{
		throw new NotImplementedException();
	}

	public static void DismissServerWaitDialog()
	{
		throw new NotImplementedException();
	}

	public void SetWaitDialogBoxVisibility(bool visible)
	{
		throw new NotImplementedException();
	}

	public void ShowFader(int zIndex)
	{
		throw new NotImplementedException();
	}

	public void HideFader()
	{
		throw new NotImplementedException();
	}
}
