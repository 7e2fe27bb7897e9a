/*
 * Gameplay mode that checks every frame for a pause: Escape pauses only while the pause button HUD
 * is showing, and lost connectivity pauses automatically; leaving the mode hides the pause button.
 */
using UnityEngine;

public sealed class LevelModePlaying : LevelMode
{
	public override void Begin( int prevMode )
	{
	}

	public override void Update()
	{
		//------------------------------------------------------------------------------------------
		// Handle pausing of the game

        if (!MonoSingletonAuto<PauseManager>.Instance.GamePaused)
        {
            if (HUDManager.isShowing("HUD_PauseButton") && Input.GetKeyDown(KeyCode.Escape))
            {
                LevelController.PauseGame();
            }
        }

        // If lost connection then do an auto-pause
        if (!ServerErrorHandler.UpdateConnectivity()){
            // Checked so a dropped connection does not call PauseGame again each frame while
            // already paused.
            if (!MonoSingletonAuto<PauseManager>.Instance.GamePaused)
                LevelController.PauseGame();
        }
	}

	public override void End( int nextMode )
	{
		LevelController.ShowPauseButton(false);
	}
}
