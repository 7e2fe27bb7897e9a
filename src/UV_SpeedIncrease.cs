/*
 * Scrolls the textureName property on this renderer's own material copy at uvAnimationRate per second.
 */
using UnityEngine;

public class UV_SpeedIncrease : MonoBehaviour
{
	public int materialIndex = 0;

	public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
	public string textureName = "_MainTex";

	private Vector2 uvOffset = Vector2.zero;

	void Update()
	{
		// The offset keeps growing while the renderer is disabled, so scrolling resumes further
		// along; at rate (1,0), 2.5 s gives (2.5,0).
		uvOffset += (uvAnimationRate * Time.deltaTime);
		if (GetComponent<Renderer>().enabled)
		{
			GetComponent<Renderer>().material.SetTextureOffset(textureName, uvOffset);
        }        
    }
}
