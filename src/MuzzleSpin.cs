/*
 * Spins the object about its local Z axis at Speed degrees per second, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class MuzzleSpin : MonoBehaviour
{
	public float Speed = 50f;
	
	void Start() {}

	void Update()
	{
		transform.Rotate( Vector3.forward, Time.deltaTime * Speed );
	}
}
