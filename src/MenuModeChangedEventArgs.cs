/*
 * Arguments of the OnMenuModeChanged event that MenuController broadcasts after a mode change.
 */
using System;

public class MenuModeChangedEventArgs : EventArgs
{
	public MenuController.MenuModes OldMode { get; set; }
	public MenuController.MenuModes NewMode { get; set; }
}
