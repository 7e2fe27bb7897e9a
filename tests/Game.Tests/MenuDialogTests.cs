/*
 * Tests for four menu dialogs: a message dialog, the quit dialog, a tooltip and a popup menu. Each
 * test starts the menu through MenuFixture with named scene groups, builds a dialog root and its
 * named children, and attaches the dialog component. It then drives the dialog through its invoke
 * call, button clicks or the back key. The assertions check Showing, the root's Modal flag, text,
 * visibility and the shared fader image, which is on while a dialog is open and off after it
 * closes.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>D dialogs of the menu, each in the scene where the code looks it up.</summary>
public class MenuDialogTests : EngineReset
{
	// A dialog root under the overlays with its dialog component and the named children it binds.
	static T Dialog<T>(string rootName, params string[] children) where T : ModalDialogBase
	{
		T dialog = null;
		MenuFixture.Overlays(overlays =>
		{
			MenuFixture.Build(overlays, rootName);
			GameObject root = MenuFixture.Find<UIRoot>(overlays, rootName).gameObject;
			MenuFixture.Build(root, children);
			// The component is added only after the children are built, so they already exist when
			// Unity runs its Awake during AddComponent.
			dialog = root.AddComponent<T>();
		});
		return dialog;
	}

	[Fact]
	public void MessageDialogCallsBackThroughItsButtonsAndTheBackKey()
	{
		MenuController menu = MenuFixture.Start("Common:MenuScene_Overlays");
		ModalDialog dialog = null;
		MenuFixture.Overlays(overlays => dialog = MenuFixture.MessageDialog(overlays));
		List<string> calls = new List<string>();

		// The dialog is shown through the static lookup by root name, while the handlers and
		// assertions use the instance the fixture built.
		ModalDialog.FindDialogObject("UIRoot:Dialog").InvokeDialogForText2Button("Sell", "Sell the plot?", "Yes", "Not yet");
		// Handlers are registered after the invoke call, and the recorded calls show they still
		// apply to this showing.
		dialog.SetActionHandler(c => calls.Add("yes"));
		// With false passed here, a click on the second button leaves the root modal, as the next
		// assertion checks.
		dialog.SetAction2Handler(c => calls.Add("not yet"), false);
		Assert.True(dialog.Showing());
		Assert.Equal("Sell the plot?", MenuFixture.Find<UITextBlock>(dialog.gameObject, "TextBlock:Prompt").Text);
		Assert.True(menu.uiCommonElements.uiElement_faderImage.gameObject.activeSelf);
		// The second button keeps the dialog open; the first closes it.
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button: AlternateText"));
		Assert.True(dialog.FindDialogRoot().Modal);
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button: Text"));
		// The order records the second button's handler first, then the first button's handler.
		Assert.Equal(new[] { "not yet", "yes" }, calls);
		Assert.False(dialog.FindDialogRoot().Modal);
		Assert.False(menu.uiCommonElements.uiElement_faderImage.gameObject.activeSelf);

		dialog.InvokeDialogForText("Offline", "No connection", "OK");
		dialog.SetCloseHandler(c => calls.Add("closed"));
		// A one-button invoke hides the alternate button rather than collapsing it.
		Assert.Equal(UIElement.VisibilityType.Hidden, MenuFixture.Find<UIButton>(dialog.gameObject, "Button: AlternateText").Visibility);
		// The back key runs the close handler, which becomes the third entry after "not yet" and
		// "yes".
		MenuFixture.Back();
		Assert.Equal("closed", calls[2]);
		Assert.False(dialog.FindDialogRoot().Modal);
	}

	[Fact]
	public void QuitDialogLoadsWithTheDialogsGroupAndOnlyQuitQuits()
	{
		// The Dialogs group loads MenuScene_Dialogs, and the quit dialog's root and buttons are
		// built in that scene.
		MenuFixture.Start("Common:MenuScene_Overlays", "Dialogs:MenuScene_Dialogs");
		MenuFixture.Overlays();
		GameObject scene = MenuFixture.Root("MenuScene_Dialogs");
		MenuFixture.Build(scene, "UIRoot:QuitDialog/Button: Close", "UIRoot:QuitDialog/Button: Quit", "UIRoot:QuitDialog/Button: No");
		ModalQuitDialog quit = MenuFixture.Find<UIRoot>(scene, "UIRoot:QuitDialog").gameObject.AddComponent<ModalQuitDialog>();

		// InvokeAsync shows the dialog a few frames later, so the test runs a fixed twelve frames
		// before asserting.
		ModalQuitDialog.InvokeAsync();
		MenuFixture.Frames(12);
		Assert.True(quit.Showing());
		Assert.True(quit.FindDialogRoot().Modal);
		MenuFixture.Back();
		Assert.False(quit.FindDialogRoot().Modal);

		ModalQuitDialog.InvokeAsync();
		MenuFixture.Frames(12);
		// "No" closes the dialog without requesting a quit, so the same dialog can be invoked
		// again afterwards.
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: No"));
		Assert.False(quit.FindDialogRoot().Modal);
		Assert.False(Application.quitRequested);
		ModalQuitDialog.InvokeAsync();
		MenuFixture.Frames(12);
		// Only the Quit button sets Application.quitRequested.
		MenuFixture.Click(MenuFixture.Find<UIButton>(scene, "Button: Quit"));
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void TooltipSitsBesideItsTargetAndTheBackKeyClosesIt()
	{
		MenuFixture.Start("Common:MenuScene_Overlays");
		ModalToolTipDialog tip = Dialog<ModalToolTipDialog>("UIRoot:ToolTip", "Grid: Root", "TextBlock: Message", "Button: Close");
		UIGrid canvas = MenuFixture.Find<UIGrid>(tip.gameObject, "Grid: Root");
		// Two targets on a top strip seen pixel for pixel: one at the left edge, one at the right.
		Camera camera = new GameObject("UICamera").AddComponent<Camera>();
		camera.orthographic = true;
		// An orthographic size of half the screen height maps one world unit to one pixel
		// vertically, and the camera at the origin puts the screen centre at world x = 0.
		camera.orthographicSize = Screen.height * 0.5f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		UIRoot strip = new GameObject("UIRoot:TopStrip").AddComponent<UIRoot>();
		strip.CameraUI = camera;
		UIGrid grid = MenuFixture.Add<UIGrid>(strip.gameObject, "Grid");
		strip.AddChild(grid);
		UIButton left = MenuFixture.Add<UIButton>(grid.gameObject, "Button: Soft Currency");
		UIButton right = MenuFixture.Add<UIButton>(grid.gameObject, "Button: Trophy Currency");
		grid.AddChild(left);
		grid.AddChild(right);
		// On a 1920-pixel-wide screen the left target sits at x = -950 and the right one at x =
		// 950, each ten units in from an edge.
		left.transform.position = new Vector3(10f - Screen.width * 0.5f, 0f, 0f);
		right.transform.position = new Vector3(Screen.width * 0.5f - 10f, 0f, 0f);

		ModalToolTipDialog.ShowTip(left, "Cash");
		Assert.True(tip.Showing());
		Assert.Equal("Cash", MenuFixture.Find<UITextBlock>(tip.gameObject, "TextBlock: Message").Text);
		// A target near the left edge gives the tooltip grid a Left horizontal offset, and one
		// near the right edge gives Right.
		Assert.Equal(UIElement.HorizontalOffsetType.Left, canvas.HorizontalOffset);
		MenuFixture.Back();
		Assert.False(tip.FindDialogRoot().Modal);

		ModalToolTipDialog.ShowTip(right, "Trophies");
		Assert.Equal(UIElement.HorizontalOffsetType.Right, canvas.HorizontalOffset);
		MenuFixture.Click(MenuFixture.Find<UIButton>(tip.gameObject, "Button: Close"));
		Assert.False(tip.FindDialogRoot().Modal);
	}

	[Fact]
	public void PopupMenuShowsItsOptionsAndRunsTheChosenOne()
	{
		MenuController menu = MenuFixture.Start("Common:MenuScene_Overlays");
		ModalPopupMenuDialog popup = Dialog<ModalPopupMenuDialog>("UIRoot:PopupMenu", "Grid: Root", "SystemText: Title", "TextBlock: Footer", "Button: Close",
			"Button: Option 1/TextBlock", "Button: Option 2/TextBlock", "Button: Option 3/TextBlock", "Button: Option 4/TextBlock", "Button: Option 5/TextBlock", "Button: Option 6/TextBlock");
		List<string> chosen = new List<string>();
		var options = new List<KeyValuePair<string, System.Action<UIControl>>>();

		// With no option there is nothing to show.
		popup.InvokeDialog(new Vector2(0f, 100f), "Player", options, null);
		// An empty option list leaves the popup non-modal, so nothing is shown.
		Assert.False(popup.FindDialogRoot().Modal);

		options.Add(new KeyValuePair<string, System.Action<UIControl>>("Profile", c => chosen.Add("profile")));
		options.Add(new KeyValuePair<string, System.Action<UIControl>>("Kick", c => chosen.Add("kick")));
		popup.InvokeDialog(new Vector2(0f, 100f), "Player", options, null);
		Assert.True(popup.Showing());
		// Options fill the option buttons in list order, so "Kick", the second entry, labels
		// Option 2.
		Assert.Equal("Kick", MenuFixture.Find<UITextBlock>(MenuFixture.Find<UIButton>(popup.gameObject, "Button: Option 2").gameObject, "TextBlock").Text);
		// With two options, unused slots from Option 3 onward are collapsed, and with null as the
		// last argument the footer is collapsed too.
		Assert.Equal(UIElement.VisibilityType.Collapsed, MenuFixture.Find<UIButton>(popup.gameObject, "Button: Option 3").Visibility);
		Assert.Equal(UIElement.VisibilityType.Collapsed, MenuFixture.Find<UITextBlock>(popup.gameObject, "TextBlock: Footer").Visibility);
		Assert.True(menu.uiCommonElements.uiElement_faderImage.gameObject.activeSelf);

		// Clicking an option runs only that option's action, then closes the popup and turns off
		// the fader.
		MenuFixture.Click(MenuFixture.Find<UIButton>(popup.gameObject, "Button: Option 2"));
		Assert.Equal(new[] { "kick" }, chosen);
		Assert.False(popup.FindDialogRoot().Modal);
		Assert.False(menu.uiCommonElements.uiElement_faderImage.gameObject.activeSelf);
	}
}
