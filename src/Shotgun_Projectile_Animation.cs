/*
 * Each time it is enabled, restarts a pellet at its parent's origin and gives it a random velocity
 * within plus or minus the offsets per second.
 */
using UnityEngine;

public sealed class Shotgun_Projectile_Animation : MonoBehaviour
{
	private int frame;

	private Vector3 vMove = Vector3.zero;
	private bool bFirstFrame = true;
	
	public float randomOffsetX = 1.0f ;
	public float randomOffsetY = 1.0f ;

	void OnEnable()
	{
		transform.localPosition = Vector2.zero;

		vMove.x = Random.Range(randomOffsetX, -randomOffsetX);
		vMove.y = Random.Range(randomOffsetY, -randomOffsetY);

		bFirstFrame = true;
	}
	
    void Update()
    {
		// The first frame after enabling leaves the pellet at the origin; movement starts on the
		// next frame.
		if(bFirstFrame)
		{
			bFirstFrame = false;
		}
		else
		{
			transform.localPosition += vMove * Time.deltaTime;
		}
    }
}
