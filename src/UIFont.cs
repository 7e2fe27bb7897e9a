/*
 * Holds a UI text font in one of two forms: a bitmap font read from a plain text descriptor with
 * its own texture and material, or a dynamic font whose glyphs the font asset packs into a texture
 * on request. Init selects the SD or HD FontInformation, builds the material and rebuilds
 * characterMap, the lookup that CharacterWidth and GetCharacterInformation read. Bitmap maps come
 * from the serialized characterInfo array, which ProcessFontInfo fills from the descriptor. For
 * dynamic fonts, each texture rebuild runs Init again and broadcasts FontChanged.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public sealed class UIFont
{
	/// <summary>
	/// One glyph: its rectangle in the atlas, its offsets from the pen position and its advance to
	/// the next glyph. Kerning is kept as parallel key and value lists, which for bitmap fonts
	/// RebuildDictionaries copies into kerningInfo for lookup. uvW, uvH and flipped are set only by
	/// the dynamic path.
	/// </summary>
	[Serializable]
	public class CharInformation
	{
		/// <summary>
		/// Stays -1 when a descriptor char line has no id, and ProcessFontInfo never adds such a
		/// glyph to the map.
		/// </summary>
		public int charID = -1;
		public int uvX;
		public int uvY;
		[NonSerialized]
		public short uvW;
		[NonSerialized]
		public short uvH;
		public int w;
		public int h;
		public int offsetX;
		public int offsetY;
		public int advanceX;
		public List<int> kerningKeys;
		public List<int> kerningValues;
		[HideInInspector]
		public Dictionary<char, int> kerningInfo;
		[NonSerialized]
		public bool flipped;
	}
	
	/// <summary>
	/// Chooses what CharacterWidth returns. Native uses advance plus kerning. ForcedProportional
	/// gives every glyph the widest advance. ForcedProportionalNumericOnly does that only for
	/// digits.
	/// </summary>
	[Serializable]
	public enum FontSpacing
	{
		Native,
		ForcedProportional,
		ForcedProportionalNumericOnly,
	}

	[Serializable]
	public sealed class FontInformation
	{
		/// <summary>
		/// Widest advance among digit glyphs, while maxCharacterWidth is the widest over all
		/// glyphs. Both are recomputed for bitmap fonts; for dynamic fonts they are set to 0 and
		/// not recomputed.
		/// </summary>
		public float maxNumericWidth;//	makes it easier to use with BitmapText
		public float maxCharacterWidth;
		public float lineHeight		= 32;

		/// <summary>
		/// Atlas size in pixels, taken from the descriptor's common line or from the dynamic font's
		/// texture.
		/// </summary>
		public float scaleW			= 1f;
		public float scaleH			= 1f;
		
		//	Having character info as both an array and a dictionary is out of necessity.  We have to serialize as an
		//	array since Unity doesn't serialize dictionaries.  We keep it as a dictionary since we use it in this
		//	form most often and there is a massive performance cost paid by both the GC and CPU if we don't.  The
		//	performance cost cannot be paid in awake or start, since we load fonts from patched AssetBundles after
		//	the game is up and running.  This is also why we don't use a property to initialize the dictionary - UI
		//	font is mutable.
		public CharInformation[]						characterInfo	=	new CharInformation[0];
		[HideInInspector]
		public Dictionary<char, CharInformation>		characterMap	=	new Dictionary<char, CharInformation>();
		
		/// <summary>
		/// Characters that RequestCharactersInTexture asks the dynamic font to render.
		/// SetDynamicFont empties it unless reset is false.
		/// </summary>
		[HideInInspector]
		public StringBuilder							requestString	=	new StringBuilder();
	}

	[SerializeField]
	private bool fixedWidthDigits;

	/// <summary>
	/// Code of the glyph shown for characters the map lacks. Init resolves it into
	/// missingCharacter.
	/// </summary>
	[SerializeField]
	private int missingCharacterID;

	[SerializeField]
	private string name			= string.Empty;
	[SerializeField]
	private float scaleAdjustment = 1f;
	[SerializeField]
	private bool dynamicFont = false;
	[SerializeField]
	private Font dynamicFontAsset;
	[SerializeField]
	private int dynamicFontSizeSD		= 16;
	[SerializeField]
	private int dynamicFontSizeHD		= 32;
	[SerializeField]
	private int spacingAdjustXSD		= 0;
	[SerializeField]
	private int spacingAdjustYSD		= 0;
	[SerializeField]
	private int spacingAdjustXHD		= 0;
	[SerializeField]
	private int spacingAdjustYHD		= 0;
	[SerializeField]
	private int characterBorderSD		= 0;
	[SerializeField]
	private int characterBorderHD		= 0;
	[SerializeField]
	private int shoeboxOffsetSD			= 0;
	[SerializeField]
	private int shoeboxOffsetHD			= 0;
	[SerializeField]
	private int shoeboxYAdjustSD		= 0;
	[SerializeField]
	private int shoeboxYAdjustHD		= 0;
	[SerializeField]
	private string imageResourceSD		= string.Empty;
	[SerializeField]
	private string infoResourceSD		= string.Empty;
	[SerializeField]
	private string materialResourceSD	= string.Empty;
	[SerializeField]
	private string imageResourceHD		= string.Empty;
	[SerializeField]
	private string infoResourceHD		= string.Empty;
	[SerializeField]
	private string materialResourceHD	= string.Empty;
	[SerializeField]
	private FontInformation	fontInfoSD	= new FontInformation();
	[SerializeField]
	private FontInformation	fontInfoHD	= new FontInformation();
	
	/// <summary>
	/// Refers to fontInfoSD or fontInfoHD itself, not a copy, so changes made through it change
	/// that serialized set.
	/// </summary>
	private FontInformation fontInfo;
	private Material		fontMaterial;
	private Texture2D		image;
	private int				dynamicFontSize;
	private UIDefinition	previousDefinition = UIDefinition.Invalid;

	private CharInformation		missingCharacter;


	/// <summary>
	/// Curly quotes that ValidateString replaces; they are checked first so that strings without
	/// any are left as they are.
	/// </summary>
	private static readonly char[]	invalidStringChars = new char[] { '‘', '’', '“', '”' };
	

	/// <summary>
	/// Fonts compare equal by name alone, whatever their other settings.
	/// </summary>
	public bool Equals( UIFont other )
	{
		if ( name == other.name )
		{
			return true;
		}

		return false;
	}

	public string Name
	{
		get { return name; }
	}

	public float ScaleAdjustment
	{
		get { return scaleAdjustment; }
	}

	public int MissingCharacterID
	{
		get { return missingCharacterID; }
	}

	public bool FixedWidthDigits
	{
		get { return fixedWidthDigits; }
	}

	public bool DynamicFont
	{
		get { return dynamicFont; }
	}

	public Font DynamicFontAsset
	{
		get	{ return dynamicFontAsset; }
		// Assignment goes through SetDynamicFont, which ignores null or a non-dynamic font and
		// otherwise reinitialises.
		set { SetDynamicFont( value ); }
	}

	public int DynamicFontSize
	{
		get { return dynamicFontSize; }
	}

	public Material FontMaterial
	{
		get {	return fontMaterial; }
	}
	
	public FontInformation FontInfo
	{
		get {	return fontInfo; }
	}
	
	public void Init( UIDefinition definition )
	{
		if ( dynamicFont )
		{
			if ( dynamicFontAsset )
			{
				// The dynamic font's own texture becomes the image. Any earlier material is
				// destroyed before the new one replaces it, so repeated Init calls on texture
				// rebuilds don't pile up materials.
				Shader fontShader = Shader.Find( "ZALVATIA/GUI/Text/Basic" );
				image = dynamicFontAsset.material.mainTexture as Texture2D;

				if ( fontShader != null )
				{
					if ( fontMaterial != null )
						UnityEngine.Object.Destroy( fontMaterial );
					fontMaterial = new Material( fontShader );
				}
				else
				{
					Dbg.LogError( "Cannot find the shader for the '" + name + "' dynamic font.", Dbg.Channel.UI );
				}

				// The callback is attached only when none is set. It leads back into Init, so
				// every rebuild of the font texture refreshes this font.
				if ( dynamicFontAsset.textureRebuildCallback == null )
					dynamicFontAsset.textureRebuildCallback = TextureRebuildCallback;
			}
		}
		else
		{
			LoadResources( definition );
		}

		// Fallback whenever no material came from the paths above: a dynamic font with no asset or
		// no shader, or a bitmap material that failed to load.
		if ( fontMaterial == null )
		{
			fontMaterial = new Material( Shader.Find( "ZALVATIA/GUI/Transparent" ) );
		}

		if ( fontMaterial != null )
		{
			fontMaterial.name = name;
			fontMaterial.mainTexture = image;
			// Keywords are edited as a list so the vertex-colour keyword ends up on and its off
			// counterpart removed, while other keywords are kept.
			List<string> shaderKeywords = new List<string>( fontMaterial.shaderKeywords );
			shaderKeywords.Remove( "VERTEX_COLOUR_OFF" );
			shaderKeywords.AddUnique( "VERTEX_COLOUR_ON" );
			fontMaterial.shaderKeywords = shaderKeywords.ToArray();
		}

		// For dynamic fonts, this resets line height, atlas size and widths for the definition.
		// Bitmap data stays as serialized.
		if ( dynamicFont == true && dynamicFontAsset )
			ProcessFontInfo( definition, null );

		// Any definition other than HD uses the SD set.
		if ( definition == UIDefinition.HD )
			fontInfo = fontInfoHD;
		else
			fontInfo = fontInfoSD;

		// The map has to be rebuilt before the missing-glyph lookup, which reads it. The out
		// argument is the field itself, so an ID absent from the map leaves missingCharacter null,
		// and unknown characters then get no substitute.
		RebuildDictionaries();
		GetCharacterInformation( ( char )missingCharacterID, out missingCharacter );
		previousDefinition	= definition;
	}

	/// <summary>
	/// Fills the SD or HD FontInformation for definition and points fontInfo at it. Dynamic fonts
	/// only get line height, atlas size and cleared widths here, because their glyphs come from the
	/// font asset in RebuildDictionaries. Bitmap fonts are parsed from textInfo, one record per
	/// line. A bitmap font with null textInfo changes nothing.
	/// </summary>
	public void ProcessFontInfo( UIDefinition definition, TextAsset textInfo )
	{
		if ( dynamicFont == true )
		{
			FontInformation fonts;
			int fontSize = 0;
			int spacingY = 0;
			if ( definition == UIDefinition.HD )
			{
				fonts = fontInfoHD;
				fontSize = dynamicFontSizeHD;
				spacingY = spacingAdjustYHD;
			}
			else
			{
				fonts = fontInfoSD;
				fontSize = dynamicFontSizeSD;
				spacingY = spacingAdjustYSD;
			}

			dynamicFontSize = fontSize;
			// For example, size 32 with Y spacing 4 gives a line height of 36. RebuildDictionaries
			// may raise it later from the real glyph extents.
			fonts.lineHeight = fontSize + spacingY;
			fonts.scaleW = dynamicFontAsset.material.mainTexture.width;
			fonts.scaleH = dynamicFontAsset.material.mainTexture.height;

			fonts.maxNumericWidth = 0;
			fonts.maxCharacterWidth = 0;
			// Emptied because RebuildDictionaries builds dynamic glyphs straight into characterMap
			// from the font asset.
			fonts.characterInfo = new CharInformation[0];

			fontInfo = fonts;
		}
		else if ( textInfo != null )
		{
			FontInformation fonts;

			int fontSpacingX	= 0;
			int fontSpacingY	= 0;
			int fontBorder		= 0;
			int fontOffset		= 0;
			int fontAdjustment	= 0;
			
			if ( definition == UIDefinition.HD )
			{
				fonts = fontInfoHD;

				fontSpacingX	= spacingAdjustXHD;
				fontSpacingY	= spacingAdjustYHD;
				fontBorder		= characterBorderHD;
				fontOffset		= shoeboxOffsetHD;
				fontAdjustment	= shoeboxYAdjustHD;
			}
			else
			{
				fonts = fontInfoSD;

				fontSpacingX	= spacingAdjustXSD;
				fontSpacingY	= spacingAdjustYSD;
				fontBorder		= characterBorderSD;
				fontOffset		= shoeboxOffsetSD;
				fontAdjustment	= shoeboxYAdjustSD;
			}

			fonts.maxNumericWidth = 0;
			fonts.maxCharacterWidth = 0;
			// Only the map is cleared here. characterInfo is replaced from the map at the end, so
			// a descriptor without char lines yields an empty array.
			fonts.characterMap.Clear();

			//	read our own simplified .fnt format into a characterInfo data array
			string[] splitType = { "\r\n", "\n" };
			
			string readLine = string.Empty;
			// Blank lines are dropped. Each remaining line splits on single spaces into a record
			// type followed by key=value words, and record types other than common, char and
			// kerning fall through the switch.
			string[] splitLines = textInfo.text.Split( splitType, StringSplitOptions.RemoveEmptyEntries );
			int id = 0;
			for ( int i = 0; i < splitLines.Length; ++i )
			{
				readLine = splitLines[ i ];
				string[] wordArray = readLine.Split( new char[]{ ' ' } );
				
				//	ignore 'info' and 'padding'
				if ( wordArray.Length > 0 )
				{
					switch ( wordArray[0] )
					{
					case "common":
						//	process font height, scaleW, and scaleH
						foreach ( string word in wordArray )
						{
							string[] lineSplit = word.Split( new char[]{ '=' } );
							
							// Both halves of a key=value word are compared with the key names; on
							// a match, the value is read from lineSplit[1].
							foreach ( string str in lineSplit )
							{
								if ( string.Equals( str, "lineHeight" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									ForceLowAsciiChar( ref temp );
									// Border is counted on both sides. For example, lineHeight 30
									// with Y spacing 2, Y adjust 1 and border 1 gives 30 + 2 + 1 +
									// 2 = 35.
									fonts.lineHeight = float.Parse( temp ) + fontSpacingY + fontAdjustment + 2 * fontBorder;
								}
								else if ( string.Equals( str, "scaleW" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									ForceLowAsciiChar( ref temp );
									fonts.scaleW = float.Parse( temp );
								}
								else if ( string.Equals( str, "scaleH" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									ForceLowAsciiChar( ref temp );
									fonts.scaleH = float.Parse( temp );
								}
							}
						}
						break;
					case "char":
						CharInformation newCharacterInfo = new CharInformation();
						//  process character info
						foreach ( string word in wordArray )
						{
							string[] lineSplit = word.Split( new char[]{ '=' } );
							
							foreach ( string str in lineSplit )
							{
								if ( string.Equals( str, "id" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									ForceLowAsciiChar( ref temp );
									id = int.Parse( temp );
									newCharacterInfo.charID = id;
								}
								else if ( string.Equals( str, "x" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									// The rectangle is moved out by the border and shifted by the
									// offset. For example, x 100 with border 2 and offset 1 gives
									// uvX 99.
									newCharacterInfo.uvX = int.Parse( temp ) - fontBorder + fontOffset;
								}
								else if ( string.Equals( str, "y" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									newCharacterInfo.uvY = int.Parse( temp ) - fontBorder + fontOffset;
								}
								else if ( string.Equals( str, "width" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									int width = int.Parse( temp );
									// Zero-width glyphs keep w 0 and get no border. Otherwise
									// width 10 with border 2 gives 14.
									if ( width > 0 )
									{
										newCharacterInfo.w = width + 2 * fontBorder;
									}
									else
									{
										newCharacterInfo.w = 0;
									}
								}
								else if ( string.Equals( str, "height" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									int height = int.Parse( temp );
									if ( height > 0 )
									{
										newCharacterInfo.h = int.Parse( temp ) + 2 * fontBorder;
									}
									else
									{
										newCharacterInfo.h = 0;
									}
								}
								else if ( string.Equals( str, "xoffset" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									int offsetX = int.Parse( temp );
									newCharacterInfo.offsetX = offsetX;
								}
								else if ( string.Equals( str, "yoffset" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									// The adjusted offset is clamped at zero, then half the Y
									// spacing is added using integer division. For example,
									// yoffset 3, adjust -5 and spacing 4 give max(0, -2) + 2 = 2.
									int offsetY = Mathf.Max( 0, int.Parse( temp ) + fontAdjustment );
									offsetY += fontSpacingY / 2;
									newCharacterInfo.offsetY = offsetY;
								}
								else if ( string.Equals( str, "xadvance" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									// X spacing is folded into every advance, so it applies after
									// each glyph.
									int width = int.Parse( temp ) + fontSpacingX;
									newCharacterInfo.advanceX = width;
								}
							}
						}
						
						// only add this character to the info if it has a valid character code
						if ( newCharacterInfo.charID != -1 && fonts.characterMap.ContainsKey( ( char )newCharacterInfo.charID ) == false )
						{
							fonts.characterMap.Add( ( char )newCharacterInfo.charID, newCharacterInfo );
						}
						
						break;
					case "kerning":
						//  process kerning info
						int first = -1;
						int second = -1;
						int amount = 0;

						foreach ( string word in wordArray )
						{
							string[] lineSplit = word.Split( new char[]{ '=' } );
							
							foreach ( string str in lineSplit )
							{
								if ( string.Equals( str, "first" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									first = int.Parse( temp );
								}
								else if ( string.Equals( str, "second" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									second = int.Parse( temp );
								}
								else if ( string.Equals( str, "amount" ) )
								{
									string temp = lineSplit[1].Substring( 0, lineSplit[1].Length );
									amount = int.Parse( temp );
								}
							}
						}

						CharInformation characterInfo;
						// Kerning is stored on the pair's first glyph, keyed by the second. A pair
						// whose first glyph hasn't been read yet is dropped, so char lines must
						// come before kerning lines.
						if ( first != -1 && second != -1 && fonts.characterMap.TryGetValue( ( char )first, out characterInfo ) == true )
						{
							if ( characterInfo.kerningKeys == null )
							{
								characterInfo.kerningKeys = new List<int>();
								characterInfo.kerningValues = new List<int>();
							}

							characterInfo.kerningKeys.Add( second );
							characterInfo.kerningValues.Add( amount );
						}

						break; 
					}
				}
			}

			// Two passes: first find the widest digit advance, then give every digit that advance
			// and centre its width without the border inside it. For example, widest 20 and a
			// digit with w 14 and border 2 give offsetX (20 - 10) / 2 = 5.
			if ( fixedWidthDigits )
			{
				int fixedWidth = 0;
				foreach ( CharInformation ci in fonts.characterMap.Values )
				{
					if ( char.IsDigit( ( char )ci.charID ) && ci.advanceX > fixedWidth )
					{
						fixedWidth = ci.advanceX;
					}
				}
			
				foreach ( CharInformation ci in fonts.characterMap.Values )
				{
					if ( char.IsDigit( ( char )ci.charID ) )
					{
						if ( ci.w > 0 )
						{
							ci.offsetX = ( fixedWidth - ( ci.w - 2 * fontBorder ) ) / 2;
						}
						ci.advanceX = fixedWidth;
					}
				}
			}
			
			// These maxima drive the forced spacing modes of CharacterWidth. They are taken after
			// the digit pass, so with fixed digits maxNumericWidth equals the fixed width.
			foreach ( CharInformation ci in fonts.characterMap.Values )
			{
				if ( char.IsDigit( ( char )ci.charID ) && ci.advanceX > fonts.maxNumericWidth )
					fonts.maxNumericWidth = ci.advanceX;

				if ( ci.advanceX > fonts.maxCharacterWidth )
					fonts.maxCharacterWidth = ci.advanceX;
			}
			
			// Map values are copied into the serializable array. Dictionary order is unspecified,
			// so the array order may differ from the file's.
			fonts.characterInfo = fonts.characterMap.Values.ToArray();

			fontInfo = fonts;
		}
	}

	/// <summary>
	/// Asks the dynamic font to render the pending characters at the current size, then rebuilds
	/// the map from the font's glyph data.
	/// </summary>
	public void RequestCharactersInTexture()
	{
		if ( DynamicFontAsset )
		{
			DynamicFontAsset.RequestCharactersInTexture( fontInfo.requestString.ToString(), dynamicFontSize );
			RebuildDictionaries();
		}
	}

	/// <summary>
	/// Reinitialises for the current definition and notifies listeners. It runs on every font
	/// texture rebuild and from SetDynamicFont.
	/// </summary>
	private void TextureRebuildCallback()
	{
		Init( UIManager.Definition );
		EventManager.BroadcastEvent( "FontChanged", null, null );
	}

	/// <summary>
	/// Refills fontInfo.characterMap. Dynamic fonts take it from the font asset's current glyph
	/// data; bitmap fonts take it from the serialized characterInfo array, and their kerning lists
	/// are hashed as well.
	/// </summary>
	private void RebuildDictionaries()
	{
		fontInfo.characterMap.Clear();

		if ( dynamicFont == true )
		{
			if ( dynamicFontAsset )
			{
				CharacterInfo[] charInfo	=	dynamicFontAsset.characterInfo;
				
				float texWidth		= dynamicFontAsset.material.mainTexture.width;
				float texHeight		= dynamicFontAsset.material.mainTexture.height;
				
				// With no glyphs, the map stays empty, so these infinite starting values never
				// reach an offset.
				float minYOffset	= float.PositiveInfinity;
				float maxYExtent	= float.NegativeInfinity;
				
				int spacingX		= 0;
				int spacingY		= 0;
				int shoeboxYAdjust	= 0;
				
				// Reads UIManager.Definition, not a definition argument. When called from
				// TextureRebuildCallback, Init has been given that same value.
				if ( UIManager.Definition == UIDefinition.HD )
				{
					spacingX = spacingAdjustXHD;
					spacingY = spacingAdjustYHD;
					shoeboxYAdjust = shoeboxYAdjustHD;
				}
				else
				{
					spacingX = spacingAdjustXSD;
					spacingY = spacingAdjustYSD;
					shoeboxYAdjust = shoeboxYAdjustSD;
				}
				
				for (int j = 0; j < charInfo.Length; ++j) 
				{
					CharInformation newCharInfo = new CharInformation();
					
					newCharInfo.charID		= charInfo[j].index;
					newCharInfo.advanceX	= ( int )charInfo[j].width + spacingX;
					newCharInfo.uvX			= ( int )( charInfo[j].uv.x * texWidth );
					// uv.y is measured from the bottom, so 1 - y converts it to a row from the
					// top. For example, 0.25 on a 512-high texture gives 384.
					newCharInfo.uvY			= ( int )( ( 1.0f - charInfo[j].uv.y ) * texHeight );
					newCharInfo.uvW			= ( short )( charInfo[j].uv.width * texWidth );
					newCharInfo.uvH			= ( short )( -( charInfo[j].uv.height * texHeight ) );
					newCharInfo.w			= ( int )charInfo[j].vert.width;
					newCharInfo.h			= ( int )( -charInfo[j].vert.height );
					newCharInfo.offsetX		= ( int )charInfo[j].vert.x;
					newCharInfo.offsetY		= ( int )( -charInfo[j].vert.y );
					newCharInfo.flipped		= charInfo[j].flipped;
					
					// Tracks the highest top and the lowest bottom over all glyphs so the offsets
					// can be rebased below.
					minYOffset				= Mathf.Min( minYOffset, ( float )newCharInfo.offsetY );
					maxYExtent				= Mathf.Max( maxYExtent, ( float )( newCharInfo.offsetY + newCharInfo.h ) );
					
					if ( fontInfo.characterMap.ContainsKey( ( char )newCharInfo.charID ) == false )
					{
						fontInfo.characterMap.Add( ( char )newCharInfo.charID, newCharInfo );
					}
				}
				
				//yOffsets might not be zero based, so lets correct it
				if ( maxYExtent - minYOffset > fontInfo.lineHeight )
					fontInfo.lineHeight = maxYExtent - minYOffset + spacingY + shoeboxYAdjust;
				
				// Rebases every offset so the topmost glyph lands at the Y adjustment. For
				// example, minYOffset -3 and adjust 2 turn offset 5 into 5 - (-3 - 2) = 10.
				foreach ( KeyValuePair<char, CharInformation> kvp in fontInfo.characterMap )
				{
					kvp.Value.offsetY -= ( int )minYOffset - shoeboxYAdjust;
				}
			}
		}
		else
		{
			for ( int i = 0; i < fontInfo.characterInfo.Length; i++ )
			{
				CharInformation characterInfo	=	fontInfo.characterInfo[ i ];
				
				if ( fontInfo.characterMap.ContainsKey( ( char )characterInfo.charID ) == false )
				{
					fontInfo.characterMap.Add( ( char )characterInfo.charID, characterInfo );
				}
				
				//hash our kerning keys
				if ( characterInfo.kerningKeys != null && characterInfo.kerningKeys.Count > 0 )
				{
					if ( characterInfo.kerningInfo == null )
					{
						characterInfo.kerningInfo = new Dictionary<char, int>();
					}
					else
					{
						characterInfo.kerningInfo.Clear();
					}
					
					// kerningInfo is rebuilt from the lists on every call. A pair whose Add fails,
					// such as a repeated second character, is skipped by the catch, so the first
					// entry wins.
					for ( int j = 0; j < characterInfo.kerningKeys.Count; j++ )
					{
						try
						{
							characterInfo.kerningInfo.Add( ( char )characterInfo.kerningKeys[j], characterInfo.kerningValues[j] );
						}
						catch
						{

						}
					}
				}
			}
		}
	}


	private void ForceLowAsciiChar( ref string character )
	{
	}

	public static void ValidateString( ref string text )
	{
		// Text without curly quotes returns at once and is not reallocated.
		if ( text.IndexOfAny( invalidStringChars ) < 0 )
		{
			return;
		}

		// Builds a same-length copy with curly single quotes made straight and curly double quotes
		// made plain; for example, “Hi” becomes "Hi".
		char[] chars = new char[text.Length];
		for ( int valueIndex = 0; valueIndex < text.Length; valueIndex++ )
		{
			char textCharacter = text[valueIndex];
			
			int charCode = textCharacter;

			switch ( charCode )
			{
			case 0x2018://	‘
				{
					chars[ valueIndex ] = '\'';
					break;
				}
			case 0x2019://	’
				{
					chars[ valueIndex ] = '\'';
					break;
				}
				
			case 0x201C://	“
				{
					chars[ valueIndex ] = '"';
					break;
				}
				
			case 0x201D://	”
				{
					chars[ valueIndex ] = '"';
					break;
				}
				
			default:
				{
					chars[ valueIndex ] = textCharacter;
					break;
				}
			}
		}
		
		text = new string( chars );
	}


	private void LoadResources( UIDefinition definition )
	{
		// An enum value of 0 selects the SD resources; any other value selects HD.
		if ( definition == 0 )
		{
			image = Resources.Load( GetResourceName( imageResourceSD ), typeof( Texture2D ) ) as Texture2D;
		}
		else
		{
			image = Resources.Load( GetResourceName( imageResourceHD ), typeof( Texture2D ) ) as Texture2D;
		}

		Material material;
		if ( definition == 0 )
		{
			material = Resources.Load( GetResourceName( materialResourceSD ), typeof( Material ) ) as Material;
		}
		else
		{
			material = Resources.Load( GetResourceName( materialResourceHD ), typeof( Material ) ) as Material;
		}

		if ( material != null )
		{
			// A copy is used so that the name, texture and keywords Init sets don't change the
			// loaded asset.
			fontMaterial = new Material( material );
		}
	}

	private string GetResourceName( string name )
	{
		// Turns a stored asset path into a Resources.Load name: the part after resources/ in any
		// case, reduced to a bare file name. For example, Assets/Resources/Fonts/Main.png gives
		// Main. A path without that folder gives an empty string.
		int resourceIndex = name.IndexOf( "resources/", StringComparison.OrdinalIgnoreCase );
		if ( resourceIndex != -1 )
		{
			return Path.GetFileNameWithoutExtension( name.Substring( resourceIndex + "resources".Length + 1 ) );
		}

		return string.Empty;
	}

	/// <summary>
	/// Returns the space a character takes after previousCharacter. Forced modes give the font's
	/// maximum width; otherwise it is the advance plus any kerning the previous glyph stores for
	/// this one. At line start, w minus advance is added, so Native mode then yields w plus
	/// kerning. An unknown character with no substitute gives 0.
	/// </summary>
	public float CharacterWidth( char character, char previousCharacter, FontSpacing fontSpacing, bool lineStart )
	{
		float characterWidth = 0.0f;
		CharInformation characterInfo;
		bool characterFound = fontInfo.characterMap.TryGetValue( character, out characterInfo );
		if ( !characterFound && missingCharacter != null )
		{
			characterInfo = missingCharacter;
			if ( characterInfo.charID != -1 )
			{
				// The substitute's own code replaces character, so the digit test and the kerning
				// lookup use it.
				character = ( char )characterInfo.charID;
				characterFound = true;
			}
		}
		
		if ( characterFound == true )
		{
			if ( fontSpacing == FontSpacing.ForcedProportional )
			{
				characterWidth = fontInfo.maxCharacterWidth;
			}
			else if ( fontSpacing == FontSpacing.ForcedProportionalNumericOnly && char.IsDigit( character ) )
			{
				characterWidth = fontInfo.maxNumericWidth;
			}
			else
			{
				// 0 stands for no previous character, so kerning is skipped. For example, kerning
				// -2 with advance 12 gives 10.
				if ( previousCharacter != 0 )
				{
					int kerningValue;
					CharInformation previousCharInfo;
					if ( fontInfo.characterMap.TryGetValue( previousCharacter, out previousCharInfo ) 
					    && previousCharInfo.kerningInfo != null
					    && previousCharInfo.kerningInfo.TryGetValue( character, out kerningValue ) )
					{
						characterWidth += kerningValue;
					}
				}
				
				characterWidth += characterInfo.advanceX;
			}

			if ( lineStart == true )
			{
				characterWidth += characterInfo.w - characterInfo.advanceX;
			}
		}
		
		return characterWidth;
	}

	/// <summary>
	/// Returns true with the glyph, or with missingCharacter when one is set. Returns false, with a
	/// null or fallback result, when the character is unknown and there is no substitute, or before
	/// Init has set fontInfo.
	/// </summary>
	public bool GetCharacterInformation( char character, out CharInformation characterInfo )
	{
		if ( fontInfo == null )
		{
			characterInfo = missingCharacter;
			return false;
		}

		bool characterFound = fontInfo.characterMap.TryGetValue( character, out characterInfo );
		if ( !characterFound && missingCharacter != null )
		{
			characterInfo = missingCharacter;
			characterFound = true;
		}

		return characterFound;
	}

	public void SetCharacterInformation( CharInformation characterInfo )
	{
		// Adds only to the live map. A code already present makes Dictionary.Add throw, and the
		// next rebuild clears the entry.
		fontInfo.characterMap.Add( ( char )characterInfo.charID, characterInfo );
	}
	
	/// <summary>
	/// Ignored for null or for a non-dynamic font. Otherwise it swaps the asset, empties pending
	/// requests unless reset is false, and reinitialises through the rebuild path, which also
	/// broadcasts FontChanged.
	/// </summary>
	public void SetDynamicFont( Font font, bool reset = true )
	{
		if ( font != null && dynamicFont == true )
		{
			dynamicFontAsset = font;

			if ( reset == true )
				fontInfo.requestString.Length = 0;

			TextureRebuildCallback();
		}
	}
}
