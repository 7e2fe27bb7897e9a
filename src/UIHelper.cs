/*
 * The server wait dialog (static, used everywhere) and the full-screen fader that modal dialogs
 * put behind themselves (instance, reached through MenuController.UIHelper).
 */
using System;

public class UIHelper
{
	public static void ShowServerWaitDialog()
	{
		MonoSingleton<MenuController>.Instance.ShowSpinner(true);
	}

	public static void ShowServerWaitDialog(float visibilityDelaySecs)
	{
		MonoSingleton<MenuController>.Instance.ShowSpinner(true, visibilityDelaySecs);
	}

	public static void DismissServerWaitDialog()
	{
		MonoSingleton<MenuController>.Instance.ShowSpinner(false);
	}

	public void SetWaitDialogBoxVisibility(bool visible)
	{
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_waitDialog.gameObject.SetActive(visible);
	}

	public void ShowFader(int zIndex)
	{
		UIElement fader = MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_faderImage;
		fader.ZIndex = zIndex;
		fader.gameObject.SetActive(true);
	}

	public void HideFader()
	{
		MonoSingleton<MenuController>.Instance.uiCommonElements.uiElement_faderImage.gameObject.SetActive(false);
	}
}
