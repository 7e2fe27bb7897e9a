/*
 * Builds this game's overlay elements in three named groups, each made from assigned prefabs the
 * first time it is asked for. CreateHUDGroups marks every group as not yet built. CreateHUDGroup
 * then sets a group's flag before building it, so later requests for that group do nothing. Each
 * builder skips any prefab field left unassigned and passes the rest to the inherited
 * CreateHUDElementFromPrefab, after which every element is disabled until shown. A static helper
 * also writes a server error message into an existing text prompt overlay and shows it.
 */
using UnityEngine;

/// <summary>
/// Supplies the prefab set and group layout for the base HUDManager. The public GameObject fields
/// are serialized by Unity, so each one is either assigned or null at runtime.
/// </summary>
public sealed class HUDManager_Crime : HUDManager
{
	//HUD Prefabs

	public GameObject hudDebugOptionsPrefab;	

	public GameObject hudTimerPrefab;

	public GameObject hudReloadPrefab;

	public GameObject hudHealthPrefab;

    public GameObject hudFirePointHighlight;

    public GameObject hudFirePointCrosshairHighlight;

	public GameObject hudEnemyTargetPrefab;

	public GameObject hudSpecialTargetPrefab;

	public GameObject hudBossTargetPrefab;

	public GameObject hudXPTextPrefab;

	public GameObject hudScoreTextPrefab;

	public GameObject hudScoreTextSpecialPrefab;

	public GameObject hudCoverPointPrefabLeft;

	public GameObject hudCoverPointPrefabRight;

	public GameObject hudCoverPointPrefabCentre;

    public GameObject hudCoverPointKillRequirementPrefab;

    public GameObject hudCoverPointProgressPrefab;

	public GameObject hudSkillUse;

	public GameObject hudAmmoAndReload;

	public GameObject hudAmmoAndReload2;

	public GameObject hudTextPrompt_CoverPointType;

	public GameObject hudCivilianKills;

	public GameObject hudPVPKills;

	public GameObject hudAccuracyLimit;

	public GameObject hudShotsFired;

	public GameObject hudCoverLimit;

	public GameObject hudPropertyDamage;

	public GameObject hudVisualLootDrop;

    public GameObject hudVisualLootDropBag;

	public GameObject hudCashAmount;

	public GameObject hudSkillButton;

	public GameObject hudSkillButton2;

	public GameObject hudSkillActive;

	public GameObject hudCriticalHitText;

	public GameObject hudDamageHitText;

	public GameObject hudHeadShotOverhead;

	public GameObject hudCriticalHitOverhead;

	public GameObject hudMissionComplete;

    public GameObject hudStarBarHealthBonus;

	public GameObject hudSpecialEnemyAwardStar;

	public GameObject hudMissionReminder;

	public GameObject hudHitEffect;

	public GameObject hudSniperScopeExit;

	public GameObject hudPause;

	public GameObject hudPauseSettings;

	public GameObject hudPauseButton;

	public GameObject hudRaidBossHealthBar;

	public GameObject hudRaidCashBar;

	public GameObject hudRaidTimeBar;

	public GameObject hudRaidHitsBar;

	public GameObject hudTargetKills;

	public GameObject hudCardRewardAnimCommon;

	public GameObject hudCardRewardAnimUncommon;

	public GameObject hudCardRewardAnimRare;

	public GameObject hudCardRewardAnimEpic;

	public GameObject hudCardRewardAnimLegendary;

	public GameObject prefabRewardCard;

	public GameObject prefabRewardCardJigsaw;

    public GameObject hudFrenzyTextPrompt;

    public GameObject hudFrenzyBorder;

    public GameObject hudBubbleTip_Frenzy;

    public GameObject hudBubbleTip_Reload;

    public GameObject hudBubbleTip_SwitchWeapon;

    public GameObject hudSniperScope;

	/// <summary>
	/// The flag is set before the builder runs, so a repeat request for the same group skips all
	/// building and the DisableAllHUDs call.
	/// </summary>
	public override void CreateHUDGroup( string groupID )
	{
		if( hudGroupState[groupID] == false )
		{
			hudGroupState[groupID] = true;

			// A groupID that matches none of the three names still has its flag set and still
			// disables all HUDs, but builds nothing.
			if( groupID == "FrontEnd" )
				CreateHUDGroup_FrontEnd();
			if( groupID == "InGameCommon" )
				CreateHUDGroup_InGameCommon();
	
			if(groupID == "InGameSpecific")
				CreateHUDGroup_InGameSpecific();

			//Put all HUDs in a disabled state
			DisableAllHUDs();
		}
	}


	/// <summary>
	/// CreateHUDGroup reads these entries and compares against the same three strings, so the names
	/// here must match it exactly.
	/// </summary>
	protected override void CreateHUDGroups()
	{
      //Set HUD group status to false because none have been created yet
		hudGroupState["FrontEnd"] = false;

		hudGroupState["InGameCommon"] = false;

		hudGroupState["InGameSpecific"] = false;
    }

	/// <summary>
	/// Builds the pause screens, skill buttons and debug panel. The debug panel is the only element
	/// in any group created with the second argument true.
	/// </summary>
	private void CreateHUDGroup_FrontEnd()
	{
		if( hudPause )
			CreateHUDElementFromPrefab(hudPause, false, -1, string.Empty);

		if( hudPauseSettings )
			CreateHUDElementFromPrefab(hudPauseSettings, false, -1, string.Empty);

		if( hudPauseButton )
			CreateHUDElementFromPrefab(hudPauseButton, false, -1, string.Empty);

		if( hudSkillButton )
			CreateHUDElementFromPrefab( hudSkillButton, false, -1, string.Empty);

		if( hudSkillButton2 )
			CreateHUDElementFromPrefab( hudSkillButton2, false, -1, string.Empty);

		if( hudSkillActive )
		{
			// Three skill-active slots share one prefab. The loop index goes both to
			// CreateHUDElementFromPrefab and to Initialise, so the slot made at i = 2 is also
			// initialised with 2.
			for( int i = 0; i < 3; ++i )
			{
				GameObject hudElement =	CreateHUDElementFromPrefab(hudSkillActive, false, i, string.Empty);
				// Skips a slot when nothing came back from creation or the HUD_SkillActive
				// component is missing, so that slot is never initialised.
				if( hudElement )
				{
					HUD_SkillActive skillActiveScript = hudElement.GetComponent<HUD_SkillActive>();
					if( skillActiveScript != null )
					{
						skillActiveScript.Initialise(i);
					}
				}
			}
		}
        // Runs after the skill buttons above exist, and runs even when no skill prefab is
        // assigned, so HUD_3DSkillButton.Instance must already be non-null here.
        HUD_3DSkillButton.Instance.SetUpToggleGroups();
		
		if( hudDebugOptionsPrefab )
			CreateHUDElementFromPrefab(hudDebugOptionsPrefab, true, -1, string.Empty);
	}

	/// <summary>
	/// Builds the mission-limit counters and raid bars. Every element in this group is created with
	/// index -1 and an empty name.
	/// </summary>
	private void CreateHUDGroup_InGameSpecific()
	{
		if( hudTimerPrefab )
			CreateHUDElementFromPrefab(hudTimerPrefab, false, -1, string.Empty);

		if( hudPropertyDamage )
			CreateHUDElementFromPrefab(hudPropertyDamage, false, -1, string.Empty);

		if( hudTargetKills )
			CreateHUDElementFromPrefab(hudTargetKills, false, -1, string.Empty);

		if( hudCivilianKills )
			CreateHUDElementFromPrefab(hudCivilianKills, false, -1, string.Empty);

		if( hudAccuracyLimit )
			CreateHUDElementFromPrefab(hudAccuracyLimit, false, -1, string.Empty);

		if( hudShotsFired )
			CreateHUDElementFromPrefab(hudShotsFired, false, -1, string.Empty);

		if( hudCoverLimit )
			CreateHUDElementFromPrefab(hudCoverLimit, false, -1, string.Empty);

		if( hudRaidBossHealthBar )
			CreateHUDElementFromPrefab(hudRaidBossHealthBar, false, -1, string.Empty);

		if( hudRaidCashBar )
			CreateHUDElementFromPrefab(hudRaidCashBar, false, -1, string.Empty);

		if( hudRaidHitsBar )
			CreateHUDElementFromPrefab(hudRaidHitsBar, false, -1, string.Empty);

		if( hudRaidTimeBar )
			CreateHUDElementFromPrefab(hudRaidTimeBar, false, -1, string.Empty);
	}
	
	/// <summary>
	/// Builds the overlays used in every mission: ammo, health, cover points, sniper scope, frenzy
	/// effects and tip bubbles.
	/// </summary>
	private void CreateHUDGroup_InGameCommon()
	{
		if( hudPVPKills )
			CreateHUDElementFromPrefab(hudPVPKills, false, -1, string.Empty);

		if( hudReloadPrefab )
			CreateHUDElementFromPrefab(hudReloadPrefab, false, -1, string.Empty);

		if( hudHealthPrefab )
			CreateHUDElementFromPrefab(hudHealthPrefab, false, -1, string.Empty);

		if( hudAmmoAndReload )
			CreateHUDElementFromPrefab(hudAmmoAndReload, false, -1, string.Empty);

		if( hudAmmoAndReload2 )
			CreateHUDElementFromPrefab(hudAmmoAndReload2, false, -1, string.Empty);

		// The three cover-point highlights are the only elements in this group given an index and
		// a name: left 0, right 1, centre 2.
		if( hudCoverPointPrefabLeft )
			CreateHUDElementFromPrefab(hudCoverPointPrefabLeft, false, 0, "HUD_CoverpointHighlightLeft");

		if( hudCoverPointPrefabRight )
			CreateHUDElementFromPrefab(hudCoverPointPrefabRight, false, 1, "HUD_CoverpointHighlightRight");

		if( hudCoverPointPrefabCentre )
			CreateHUDElementFromPrefab(hudCoverPointPrefabCentre, false, 2, "HUD_CoverpointHighlightCentre");

		if( hudCoverPointKillRequirementPrefab )
			CreateHUDElementFromPrefab(hudCoverPointKillRequirementPrefab, false, -1, string.Empty);

		if( hudCoverPointProgressPrefab )
			CreateHUDElementFromPrefab(hudCoverPointProgressPrefab, false, -1, string.Empty);

		if( hudTextPrompt_CoverPointType )
			CreateHUDElementFromPrefab(hudTextPrompt_CoverPointType, false, -1, string.Empty);

		if( hudCashAmount )
			CreateHUDElementFromPrefab(hudCashAmount, false, -1, string.Empty);

		if( hudMissionComplete )
			CreateHUDElementFromPrefab(hudMissionComplete, false, -1, string.Empty);

        if (hudSniperScope)
            CreateHUDElementFromPrefab(hudSniperScope, false, -1, string.Empty);

		if( hudMissionReminder )
			CreateHUDElementFromPrefab(hudMissionReminder, false, -1, string.Empty);

		if( hudHitEffect )
			CreateHUDElementFromPrefab(hudHitEffect, false, -1, string.Empty);

        if (hudFirePointHighlight)
            CreateHUDElementFromPrefab(hudFirePointHighlight, false, -1, string.Empty);

        if (hudFirePointCrosshairHighlight)
            CreateHUDElementFromPrefab(hudFirePointCrosshairHighlight, false, -1, string.Empty);

		if( hudFrenzyBorder )
			CreateHUDElementFromPrefab(hudFrenzyBorder, false, -1, string.Empty);

		if( hudFrenzyTextPrompt )
			CreateHUDElementFromPrefab(hudFrenzyTextPrompt, false, -1, string.Empty);

		if( hudBubbleTip_Frenzy )
			CreateHUDElementFromPrefab( hudBubbleTip_Frenzy, false, -1, string.Empty );

		if( hudBubbleTip_Reload )
			CreateHUDElementFromPrefab( hudBubbleTip_Reload, false, -1, string.Empty );

		if( hudBubbleTip_SwitchWeapon )
			CreateHUDElementFromPrefab( hudBubbleTip_SwitchWeapon, false, -1, string.Empty );
	}

	/*Returns THIS instance of the HUDManager to avoid explicit casting*/
    public static HUDManager_Crime Instance
	{
		// If the base instance is null, the cast returns null. If it is some other HUDManager
		// subclass, the cast throws InvalidCastException.
		get
		{
			return (HUDManager_Crime)HUDManager.instance;
		}
	}
    /// <summary>
    /// Puts a title and a description together, falling back to "Server Error" and "?" when no key
    /// or server error text is available.
    /// </summary>
    public static void ShowServerErrorHUD( string errorKey)
    {
        string errorTitle = "Server Error";

        string errorDesc = "?";

        // Only an empty key keeps the default title. A null key passes this check and is handed to
        // TextManager.Msg.
        if (errorKey != string.Empty)
        {
           errorTitle = TextManager.Msg(errorKey);
        }

        // GetErrorString is called twice, once to test the text and once to read it.
        if (!string.IsNullOrEmpty(ServerDataManager.Instance.GetErrorString()))
        {
            errorDesc = ServerDataManager.Instance.GetErrorString();
        }
        // With an empty key and no server text, the result is "Server Error", a blank line, then
        // "?".
        string errorMsg = errorTitle +"\n\n" + errorDesc;

        string hud3D = "HUD_TextPrompt_CoverPoint";
        // The element is shown before its component is fetched. If it has no HUD_3DTextBase, the
        // overlay still appears but keeps whatever text it had before.
        HUDManager.Show(hud3D, true, true);
        HUD_3DTextBase sniperReticle = HUDManager.GetHUDElementComponent<HUD_3DTextBase>(hud3D);
        if (sniperReticle)
        {
            // The variable name notwithstanding, this writes the error into the
            // HUD_TextPrompt_CoverPoint element's text component.
            sniperReticle.SetText(errorMsg, true);
        }
    }
}
