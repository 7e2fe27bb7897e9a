/*
 * Both helpers ignore their arguments and always return an empty string.
 */
using UnityEngine;


public static class DEPRECATEDMetaUtils
{	
	public static string DEPRECATEDAssetKey(this CharacterCard card) { return string.Empty; }
	
	public static string DEPRECATEDAllyCharacterAsset( DEPRECATEDMetaFellow ally ) {  return string.Empty; }
}
