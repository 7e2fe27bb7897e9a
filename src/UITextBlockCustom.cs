/*
 * Text block of the 3D HUD that is refreshed on demand.
 */
using System;

public class UITextBlockCustom : UITextBlock
{
	/// <summary>
	/// Rebuilds the text now (layout and mesh), after its text or colours were set.
	/// </summary>
	public void Refresh()
	{
		Invalidate(InvalidateFlags.Render | InvalidateFlags.Mesh);
		ForceUpdate();
	}
}
