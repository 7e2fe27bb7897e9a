/*
 * Makes a floating damage number drift: each frame it moves its world positioner's target at one
 * unit per second along the set direction.
 */
using UnityEngine;

/// <summary>
/// Provides custom updating features for the damage value hud widget.
/// </summary>
public sealed class HUD_3DDamageHitPoints : HUD_3DTextBase
{
	private HUD_3DHUDWorldPositioner worldPositioner;
	
	private Vector3 moveDirection;
	
	protected override void Start ()
	{
		moveDirection = Vector3.zero;
		base.Start ();
	}
	
	public override void Update()
	{		
		// The first Update only fetches the positioner, so drifting starts on the next frame.
		if (worldPositioner == null)
		{
			worldPositioner = GetComponent<HUD_3DHUDWorldPositioner>();
		}
		else
		{
			worldPositioner.worldTargetPosition += moveDirection * Time.deltaTime;
		}
		
		base.Update();
	}

	/// <summary>
	/// Normalising makes the speed independent of the vector's length; a zero vector stays zero.
	/// </summary>
	public void SetMoveDirection( Vector3 vDirection ) { moveDirection  = vDirection.normalized; }
}
