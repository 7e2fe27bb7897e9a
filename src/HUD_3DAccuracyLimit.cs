using UnityEngine;

/// <summary>
/// Provides custom updating features for the accuracy limit hud widget.
/// </summary>
public sealed class HUD_3DAccuracyLimit : HUD_3DTextBase
{
	public int shotsFired;
	public int shotsHit;
	public float shotAccuracy;
	public float minimumAccuracy;
	
	private int updateHUDinXFrames;
	
	public void SetShotInfo( int Fired, int Hit )
	{
		shotsFired = Fired;
		shotsHit = Hit;
		
		minimumAccuracy = MissionManager.MinAccuracyRequired;
		
		if (shotsFired ==0)
		{
			setshotAccuracy(1.0f);
		}
		else
		{
			setshotAccuracy((float)shotsHit/(float)shotsFired);
		}
	}
	
	public void setshotAccuracy( float accuracy )
	{
		shotAccuracy = accuracy;
		textString = string.Format( "{0}%", (int)(shotAccuracy*100.0f) );
	}

	public override void Update()
	{
		// update stats for this level
		int shotsFired = WeaponStatManager.Global_GetProjectilesFired( Weapon.OwnerType.PlayerHuman );
		int shotsHit = WeaponStatManager.Global_GetShotsHit( Weapon.OwnerType.PlayerHuman );
		
		if (IsShowing)
		{
			if (updateHUDinXFrames>0)
			{
				updateHUDinXFrames--;
				if (updateHUDinXFrames<=0)
				{
					SetShotInfo( shotsFired, shotsHit );
					
					lowValue = shotAccuracy < minimumAccuracy/100.0f;
					TextUpdate();
				}
			}
			else if (this.shotsFired != shotsFired || this.shotsHit != shotsHit)
			{
				updateHUDinXFrames = 2; // go through for the next 2 frames, to allow for stuff like shotguns and max bullets
			}
		}
	}
}
