/*
 * Shows civilian kills against the allowed maximum as "kills/max" and plays "Pulse" whenever the
 * kill count changes.
 */
using UnityEngine;

/// <summary>
/// Provides custom updating features for the civilian kills hud
/// </summary>
public sealed class HUD_3DCivillianKills : HUD_3DTextBase
{
	private int displayedKills = -1;
	
	public override void Show(bool bShow = true)
	{
		// Resetting to -1 forces the text to be rebuilt on the first Update after any Show call.
		displayedKills = -1;
		base.Show (bShow);
	}
	
	public override void Update()
	{
		if (IsShowing)
		{
			int kills = WeaponStatManager.GetCivilianKills(Weapon.OwnerType.PlayerHuman);
			int max = MissionManager.MaxCiviliansKillsAllowed;
			
			if (displayedKills != kills)
			{
				displayedKills = kills;
				textString = displayedKills + "/" + max;
				TextUpdate();
				PlayRange("Pulse");
			}
		}
	}
}
