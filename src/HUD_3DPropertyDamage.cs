/*
 * Shows combined cash damage from the human and AI players against the mission's minimum. The
 * text, such as "$1500/$5000", is rewritten only when either number differs from the cached pair,
 * and the element pulses on each rewrite while damage is non-zero.
 */
using UnityEngine;

public sealed class HUD_3DPropertyDamage : HUD_3DTextBase 
{
    private int displayedPropertyDamageValue = -1;
    private int displayedTargetValue = -1;

    // Update is called once per frame
    public override void Update () 
    {
        if (IsShowing == true)
        {
            int iTargetValue = MissionManager.MinPropertyDamageValue;
            int iCashDamage = WeaponStatManager.Global_GetDamageCash(Weapon.OwnerType.PlayerHuman) + WeaponStatManager.Global_GetDamageCash(Weapon.OwnerType.PlayerAI);
            
            if(displayedPropertyDamageValue != iCashDamage || displayedTargetValue != iTargetValue)
            {
                displayedPropertyDamageValue = iCashDamage;
                displayedTargetValue = iTargetValue;
                textString = "$" + displayedPropertyDamageValue + "/$" + iTargetValue;
                TextUpdate();
				
				if (iCashDamage != 0)
				{
				    
                    PlayRange("Pulse");
				}
            }
        }
    }



}
