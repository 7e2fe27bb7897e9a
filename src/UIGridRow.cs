/*
 * Row definition of a UIGrid.
 */
using System;

[Serializable]
public class UIGridRow
{
	public UIGridLength Height;
}
