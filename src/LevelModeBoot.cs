/*
 * Hides the level's children on entry, then switches to loading mode on the first update.
 */
using UnityEngine;

public sealed class LevelModeBoot : LevelMode
{
	public override void Begin( int prevMode )
	{
		LevelController.EnableChildren(false);
	}

	public override void Update()
	{
		LevelController.SetMode(LevelController.Mode.loading);
	}

	public override void End( int nextMode )
	{
	}
}
