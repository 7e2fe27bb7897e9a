/*
 * Once, on the first LateUpdate, sets the renderer's shared material render queue to queueIndex.
 */
using UnityEngine;

public sealed class UIForceRenderqueue : MonoBehaviour
{
	private bool initialized = false;
	public int queueIndex = 3000;

	void LateUpdate()
	{
		if (!this.initialized)
		{
			GetComponent<Renderer>().sharedMaterial.renderQueue = queueIndex;
			this.initialized = true;
		}
	}
}
