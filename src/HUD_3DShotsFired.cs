/*
 * Displays the human player's shots fired against the mission's limit as "fired/max", refreshing
 * only when either value changes.
 */
using UnityEngine;

public sealed class HUD_3DShotsFired : HUD_3DTextBase 
{
    public int shotsFired = 0;
    public int shotsHit = 0;
    public int maximumShotAllowed = 0;
    public int warningValue = 0;

    public void SetShotInfo(int ShotsFired, int MaxShots)
    {
		shotsFired = ShotsFired;		
		maximumShotAllowed = MaxShots;	
		// Integer 90% threshold: with a limit of 25 it is 22, so the low colour applies from 23
		// shots.
		warningValue = maximumShotAllowed * 90 / 100;	
        lowValue = shotsFired > warningValue;
        textString = string.Format("{0}/{1}", shotsFired, maximumShotAllowed);
    }


	// Update is called once per frame
	public override void Update () 
    {
        if (IsShowing == true)
        {
            int iTargetValue = MissionManager.MaxShotsAllowed ;
            int iShotsDone = WeaponStatManager.Global_GetShotsFired(Weapon.OwnerType.PlayerHuman );
            
            if(shotsFired != iShotsDone || maximumShotAllowed != iTargetValue)
            {
                SetShotInfo(iShotsDone, iTargetValue);
                TextUpdate();
            }
        }
	}
}
