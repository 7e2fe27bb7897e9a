/*
 * Spins the object about its local Y axis at Speed degrees per second, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class RotateObject : MonoBehaviour
{
	public float Speed = 50f;
	
	void Start()
	{
	}

	void Update()
	{
		transform.Rotate( Vector3.up, Time.deltaTime * Speed );
	}
}
