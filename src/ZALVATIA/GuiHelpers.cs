using UnityEngine;

namespace ZALVATIA
{
public sealed class GUIHelpers 
{
	#region OUTLINE OPTIMIZATIONS
		/// <summary>
		/// Shows text with an outline around it to improve UI clarity and intensity.
		/// </summary>
		public static void OutlineGUIText (Rect rect, string str, Color fg, Color bg, string style)
		{
			const float offsetData = 2.0f;
			const int length = 16;
			
			// Approximates evenly spread SpiralPoints in a circle of Radius = Offset
			float[] offsets = {
				0, -offsetData, // 0 degrees
				1, -offsetData, // 22.5 degrees
				offsetData, -offsetData, // 45 degrees
				offsetData, -1, // 67.5 degrees
				offsetData, 0, // 90 degrees
				offsetData, 1, // 112.5 degrees
				offsetData, offsetData, // 135 degrees
				1, offsetData, // 157.5 degrees
				0, offsetData, // 180 degrees
				-1, offsetData, // 202.5 degrees
				-offsetData, offsetData, // 225 degrees
				-offsetData, 1, // 247.5 degrees
				-offsetData, 0, // 270 degrees
				-offsetData, -1, // 292.5 degrees
				-offsetData, -offsetData, // 315 degrees
				-1, -offsetData // 337.5 degrees
			}; // Will be 360 degrees (Around the circle) divided by the step length (Points in the circle)
				
			GUI.color = bg; // Set color to background
			
			for(int i = 0; i < length; i++)
			{
				Rect drawRect = rect;
				
				float xD = offsets[i << 1]; // i * 2
				float yD = offsets[(i << 1) + 1]; // i * 2 + 1
				drawRect.x += xD;
				drawRect.y += yD;
				GUI.Label(drawRect, str, style); // We have to draw the bg in a seperate iteration to prevent overlap
			}
			
			GUI.color = fg; // Set to foreground color
			GUI.Label(rect, str, style); // Draw the text in the rect provided from the param.
		}
		#endregion
	}
}
