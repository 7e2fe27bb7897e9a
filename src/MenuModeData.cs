/*
 * One entry of MenuController's navigation history: the mode entered and the arguments it was
 * entered with, so that going back can rebuild the screen.
 */
using System;

public class MenuModeData
{
	public MenuController.MenuModes mode;
	public MetaID userMetaID;
	public int userInt1;
	public int userInt2;
}
