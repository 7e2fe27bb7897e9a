/*
 * The shared UI elements of the overlays scene that MenuController looks up once and keeps.
 */
using System;

public class UIElementContainer
{
	public UIElement uiElement_faderImage;
	public UIElement uiElement_topStrip;
	public UIElement uiElement_bottomStrip;
	public UIElement uiElement_toolTipDialog;
	public UIElement uiElement_commonDialog;
	public UIElement uiElement_waitDialog;
	public UIElement uiElement_tutorialDialog;
}
