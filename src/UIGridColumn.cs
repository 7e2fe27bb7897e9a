/*
 * Column definition of a UIGrid.
 */
using System;

[Serializable]
public class UIGridColumn
{
	public UIGridLength Width;
}
