/*
 * Removes an enemy that leaves the screen or never reaches it, but only while the camera is at a
 * cover point; any other camera mode resets the tracking. Until the enemy first counts as on
 * screen, it gets 5 seconds before removal. After that, 0.25 seconds continuously off screen
 * removes it, and coming back resets the count.
 */
using UnityEngine;

public class AIAction_DeleteOffscreen : AIAction {
	
	public float offscreenValue = 0.3f;
	public float onscreenValue = 0.2f;
	bool hasBeenOnScreen = false;
	float offscreenTimer = 0.0f;

	public AIAction_DeleteOffscreen()
	{
	}
	
	public override void InitialiseAction()
	{
		base.InitialiseAction();
		hasBeenOnScreen = false;
		offscreenTimer = 0.0f;
	}
	
	public override void LateInit()
	{
	}
	
	protected override int EvaluateWeight ()
	{
		return 999;
	}
	
	//*** Status ***
	
	public override void BrainAwakeUpdate ()
	{
		if( CameraManager.GetCameraMode() != CameraManager.CameraMode.AtCoverPoint)
		{
			offscreenTimer = 0.0f;
			hasBeenOnScreen = false;
			return;
		}
		
		if( hasBeenOnScreen == true )
		{
			if( ownerBrain.isOffScreen( offscreenValue, offscreenValue ) == true )
			{
				offscreenTimer += Time.deltaTime;
				
				if( offscreenTimer >= 0.25f ) // REMOVE_WHEN_OFFSCREEN_TIME = 0.25f;
				{
					// The timer is not reset here, so removal keeps being requested every frame
					// while the enemy stays off screen.
					ownerBrain.HandleRemoval(false);			// remove from scene
				}
			}
			else
			{
				offscreenTimer = 0.0f;
			}
		}
		else
		{
			if( ownerBrain.isOnScreen( onscreenValue, onscreenValue ) )
			{
				hasBeenOnScreen = true;					// turn on removal on exit screen
				offscreenTimer = 0.0f;
			}		
			else
			{
				// MOST AI OFFSCREEN REMOVE
				// If not on screen in 5 seconds, remove
				offscreenTimer += Time.deltaTime;
				if( offscreenTimer > 5.0f )
				{
					ownerBrain.HandleRemoval(false);
				}
			}
		}
	}
	
	//*** Action Interface Stuff ***
	
	public override string ActionName ()
	{
		return "AIAction_DeleteOffscreen";
	}
	
	public override string ActionTokenName ()
	{
		return "deleteoffscreen";
	}
	
	public override string ActionStatus ()
	{
		return base.ActionStatus() + string.Format( " Norm [{0:0.00} {1:0.00}] been On {2}", ownerBrain.vNormalisedScreen.x, ownerBrain.vNormalisedScreen.y, hasBeenOnScreen.ToString() );
	}
	
}
