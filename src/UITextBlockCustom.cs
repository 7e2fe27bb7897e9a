/*
 * Text block of the 3D HUD that is refreshed on demand.
 */
using System;

public class UITextBlockCustom : UITextBlock
{
	public void Refresh()
	{
		throw new NotImplementedException();
	}
}
