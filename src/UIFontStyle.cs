/*
 * A style asset holding a UIFont. Find looks a style up by asset name, ignoring case. Substitute
 * initialises a replacement style's font and hands it to an existing style.
 */
using UnityEngine;
using System;
using Fabric;

public class UIFontStyle : UIStyle
{
	public UIFont		font		=	new UIFont();
	
	
	public static UIFontStyle Find( string assetName )
	{
		// FindObjectsOfTypeAll also returns loaded assets that aren't in a scene; the first
		// case-insensitive match wins.
		UIFontStyle[] styles = Resources.FindObjectsOfTypeAll<UIFontStyle>();
		
		for ( int i = 0; i < styles.Length; ++i )
		{
			if ( string.Equals( styles[i].name, assetName, StringComparison.OrdinalIgnoreCase ) )
			{
				return styles[i];
			}
		}
		
		return null;
	}
	
	
	public static void Substitute( UIFontStyle existingStyle, UIFontStyle replacementStyle )
	{
		if ( existingStyle != null && replacementStyle != null && replacementStyle.font != null )
		{
			replacementStyle.font.Init( UIManager.Definition );

			// The UIFont object is shared, not copied, so both styles now use the same instance.
			existingStyle.font = replacementStyle.font;

			EventManager.BroadcastEvent( "FontChanged", null, null );
		}
	}
}
