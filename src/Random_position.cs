/*
 * Places the object once, on start, at a random local position within plus or minus each axis
 * offset, so 1.0 gives a value from -1 to 1.
 */
using UnityEngine;

public sealed class Random_position : MonoBehaviour
{
	public float randomOffsetX = 1.0f ;
	public float randomOffsetY = 1.0f ;
	public float randomOffsetZ = 1.0f ;
	
    void Start()
    {
		transform.localPosition = new Vector3(Random.Range(randomOffsetX, -randomOffsetX), Random.Range(randomOffsetY, -randomOffsetY), Random.Range(randomOffsetZ, -randomOffsetZ));
    }
}
