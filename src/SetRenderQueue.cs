/*
 * Sets render queues once at start on the renderer's shared materials, so every object using those
 * materials is affected.
 */
using UnityEngine;

[AddComponentMenu("Effects/SetRenderQueue")]
[RequireComponent (typeof (Renderer))]
public sealed class SetRenderQueue : MonoBehaviour
{
	public int[] queues;
	public int queue = 1;
	
	void Start()
	{
		Renderer renderer = GetComponent<Renderer>();

		if(renderer && renderer.sharedMaterial && queues != null)
		{
			// Runs only when queues is non-null; a queues[0] then overrides this on the first
			// material, so queue 1 with queues {3100} leaves 3100.
			renderer.sharedMaterial.renderQueue = queue;

			for(int q = 0; q < queues.Length && q < renderer.sharedMaterials.Length; q++)
			{
				renderer.sharedMaterials[q].renderQueue = queues[q];
			}
		}
	}
}
