// Stand-in for the Facebook Unity SDK's FBResult: the text and texture of an answer.
using UnityEngine;

public class FBResult
{
	public string Text { get; set; }

	public Texture2D Texture { get; set; }
}
