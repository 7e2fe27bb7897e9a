/*
 * Keeps a list of weapon abilities for the main player, built from the profile's ability cards,
 * and switches the player's weapon when the selection changes. A lazily found static instance
 * serves as the access point. Press handlers under the object toggle the player's auto-fire and
 * play sounds, and a registered set of HUD_SkillActive elements can be grouped, pulsed and loaded.
 * Selection is an index into the dictionary's enumeration order, and ChangeSelectIndex acts only
 * when that index differs from the last one applied.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One ability: the weapon ID it switches to, its card ID, display names, and a remaining count
/// that defaults to -1.
/// </summary>
public class SkillAbility
{
	public int skillID;
	public int abilityCardID;
	public string iconName = string.Empty;
	public string friendlyName = string.Empty;
	public int skillCount = -1;
	
	public SkillAbility ( string _iconName , int _skillID , int _skillCount  , string _friendlyName , int _abilityCardID )
	{
		iconName = _iconName;
		skillID = _skillID;
		skillCount = _skillCount;
		friendlyName = _friendlyName;
		abilityCardID = _abilityCardID;
	}
}

public sealed class HUD_3DSkillButton : HUD_ElementBase 
{
    static HUD_3DSkillButton instance;
	/// <summary>
	/// Flipped on each press and cleared by Reset and TurnOffAutoFire; it is passed to the player
	/// as the auto-fire state.
	/// </summary>
	bool toggledAutoFireOn = false;
	
    Dictionary<int, SkillAbility> skillList = new Dictionary<int, SkillAbility>();
    int selectIndex = 0;
    /// <summary>
    /// -1 means nothing has been applied yet, which forces the next ChangeSelectIndex to switch
    /// weapons.
    /// </summary>
    int previousSelectIndex = -1;
	public Player mainPlayer = null;
    string textureAsset = string.Empty;

    public Transform skillIconObj;
    HUD_PressHandlingSimple pressHandler;
    ZALVATIA.TimelineController timelineHandler = null;
	
	private int DEFAULT_WEAPON_SKILL_ID;
	public List<HUD_SkillActive> skillActiveList = new List<HUD_SkillActive>();
    

    Player GetMainPlayer()
    {
        if (mainPlayer == null)
        {
            mainPlayer = EnemyManager.GetMainPlayer();
        }
        return mainPlayer;
    }

    /// <summary>
    /// Searches all loaded objects of this type, including inactive ones, and assigns and
    /// initialises each one that has a parent. The last such match found stays as the instance, and
    /// objects without a parent are ignored.
    /// </summary>
    public static HUD_3DSkillButton Instance
    {
        get
        {
            if (instance == null)
            {
                HUD_3DSkillButton[] ariLines = Resources.FindObjectsOfTypeAll(typeof(HUD_3DSkillButton)) as HUD_3DSkillButton[];
                foreach (HUD_3DSkillButton line in ariLines)
                {
                    if (line.transform.parent != null)
                    {
                        instance = line;
                        instance.InitSkillButton();
                    }
                }
            }
            return instance;
        }
    }

    void InitSkillButton()
    {
        textureAsset = string.Empty;
        pressHandler = GetComponent<HUD_PressHandlingSimple>();
    }

    /// <summary>
    /// Rebuilds the list: it clears it and adds the default weapon first. Then, for each random
    /// ability card that resolves to a definition, it adds one entry per award ID found in the
    /// weapon database, using that weapon's clip capacity as the count. Duplicate weapon IDs keep
    /// their first entry.
    /// </summary>
    public void InitialiseFromCards()
    {
        //assume weapon is always card 0
		Reset();
		GetMainPlayer();

		AddAbility(DEFAULT_WEAPON_SKILL_ID, "ICON FROM CODE BASED ON DEFAULT ID", -1);

        //add all skills
        List<MetaID> skillCards = MonoSingletonAuto<ProfileManager>.Instance.RandomAbilities;
        foreach (MetaID metaID in skillCards)
        {
            MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.FindCard(metaID);
            if(card != null)
            {
                AbilityCardDefinition definition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID<AbilityCardDefinition>(card.externalID);
                if (definition != null)
                {
                    int[] awardIDs = definition.awardExIDs;
                    if (awardIDs.Length > 0)
                    {
                        string friendlyName = definition.friendlyID;
                        for (int i = 0; i < awardIDs.Length; ++i)
                        {
                            WeaponDatabase.WeaponDBItem item = WeaponDatabase.GetWeaponByID(awardIDs[i]);
                            if (item != null)
                            {
                                AddAbility(awardIDs[i], friendlyName, item.clipCapacity, friendlyName, definition.externalID);
                            }
                        }
                    }
                }
            }
        }

        // With more than one entry, the selection is reset so the first entry's weapon is equipped
        // again.
        if(skillList.Count() > 1)
        {
            //force a redisplay
            previousSelectIndex = -1;
            ChangeSelectIndex();
        }

    }

    protected override void Start()
    {
		timelineHandler = GetComponentInChildren<ZALVATIA.TimelineController>();
		InitPressHandling();
		GetMainPlayer();
    }

	public void OnDestroy()
	{
		CleanUp();
	}
	
    void InitPressHandling()
    {
        //Save the press reaction.
        HUD_PressHandlingSimple[] tappers = base.gameObject.GetComponentsInChildren<HUD_PressHandlingSimple>();
        foreach (HUD_PressHandlingSimple hudPress in tappers)
        {
            hudPress.ResetAllEvents();
            hudPress.onPressEvent += HandleButtonClickMessage;
            hudPress.disableOnPause = false;
        }
    }

    /// <summary>
    /// Applies the selected entry by telling the main player to switch weapons, including whether
    /// it is the default weapon. It is skipped when the index has not changed or the list is empty.
    /// </summary>
    void ChangeSelectIndex()
    {
        if (selectIndex != previousSelectIndex && skillList.Count > 0)
        {
			int key = skillList.ElementAt (selectIndex).Key;
            int skillMapID = skillList[key].skillID;
           
            if (GetMainPlayer())
            {
                GetMainPlayer().SwitchToAlternateWeapon(skillMapID, skillList[key].skillCount, skillMapID == DEFAULT_WEAPON_SKILL_ID, skillList[key].abilityCardID);
            }
            
			if(key == 0 && GetMainPlayer() && GetMainPlayer().scriptWeapon[0] != null && GetMainPlayer().scriptWeapon[0].WeaponDBInstance != null)
			{
				key = GetMainPlayer().scriptWeapon[0].WeaponDBInstance.externalID;
			}

            previousSelectIndex = selectIndex;
        }
    }

    /// <summary>
    /// Cycles to the next entry, wrapping to 0 after the last, then applies it and plays the select
    /// sound.
    /// </summary>
    void HandleButtonMessageSwitchWeapon(HUD_PressHandlingSimple hudPress)
    {
        selectIndex += 1;
        if (selectIndex >= skillList.Count)
        {
            selectIndex = 0;
        }
        ChangeSelectIndex();
		Fabric.EventManager.Instance.PostEvent("Hud/Select");
    }
	
	void StopSMGSound ()
	{
		Fabric.EventManager.Instance.PostEvent("Wpn_NME/Shot_SMG", Fabric.EventAction.StopAll);
	}

    /// <summary>
    /// Each press plays the select and shot sounds, stops the shot sound 0.08 seconds later through
    /// Invoke, and flips auto-fire on the player.
    /// </summary>
    void HandleButtonClickMessage(HUD_PressHandlingSimple hudPress)
    {
		Fabric.EventManager.Instance.PostEvent("Hud/Select");
		Fabric.EventManager.Instance.PostEvent("Wpn_NME/Shot_SMG");
		Invoke("StopSMGSound", 0.08f);
		toggledAutoFireOn = !toggledAutoFireOn;
				
		if (GetMainPlayer())
		{
			GetMainPlayer().SetAutoFire (toggledAutoFireOn);
		}
    }
	
	/// <summary>
	/// Returns the animation to its Idle range and forces auto-fire off, where the click handler
	/// toggles it instead.
	/// </summary>
	public void TurnOffAutoFire()
	{
		if(timelineHandler != null)
		{
			timelineHandler.PlayRange("Idle" , false);
		}
		
		toggledAutoFireOn = false;
				
		if (GetMainPlayer())
		{
			GetMainPlayer().SetAutoFire (toggledAutoFireOn);
		}
	}
	
	public void SwitchToDefaultWeapon()
	{
		SwitchToWeapon(DEFAULT_WEAPON_SKILL_ID);
	}
	
	/// <summary>
	/// Finds the ID by its position in the dictionary's order so that selectIndex matches; an
	/// unknown ID changes nothing and plays no sound.
	/// </summary>
	public void SwitchToWeapon(int weaponExternalID)
	{
		for (int i = 0; i < skillList.Count; ++i)
		{
			int key = skillList.ElementAt(i).Key;
			if(weaponExternalID == key)
			{
				selectIndex = i;
				ChangeSelectIndex();
				Fabric.EventManager.Instance.PostEvent("Hud/Select");
				break;
			}
		}
	}
	
	
    /// <summary>
    /// An ID already present is ignored. Adding any entry shows the icon and re-enables the press
    /// handler that Reset disabled.
    /// </summary>
    public void AddAbility(int skillID , string iconString, int skillCount = -1 , string _friendlyName = "" , int abilityExternalID = 0 )
    {
        if (!skillList.ContainsKey(skillID))
        {
            skillList.Add(skillID, new SkillAbility(iconString, skillID, skillCount, _friendlyName, abilityExternalID));

            if (skillIconObj != null)
            {
                skillIconObj.gameObject.GetComponent<Renderer>().enabled = true;
            }
            if (pressHandler)
            {
                pressHandler.enabled = true;
            }
        }
    }

    /// <summary>
    /// ChangeSelectIndex runs before the list is cleared, so with entries present the player is
    /// switched back to the first entry's weapon. Afterwards the icon is hidden, presses are
    /// disabled and the local auto-fire flag is cleared.
    /// </summary>
    public void Reset()
    {
        selectIndex = 0;
        previousSelectIndex = -1;
        ChangeSelectIndex();
        skillList.Clear();

        if (skillIconObj != null)
        {
            skillIconObj.gameObject.GetComponent<Renderer>().enabled = false;
        }

        if (pressHandler)
        {
            pressHandler.enabled = false;
        }

		toggledAutoFireOn = false;
    }
		
	/// <summary>
	/// The default weapon is never removed. After a removal the selection goes to 0, and if index 0
	/// was already applied no weapon switch happens.
	/// </summary>
	public void RemoveAbility(int skillID)
	{
		if( skillList.Count > 0 && skillList.ContainsKey(skillID) && skillID != DEFAULT_WEAPON_SKILL_ID)
		{
			skillList.Remove(skillID);
			selectIndex=0;
			ChangeSelectIndex();
		}
	}

	public int GetSkillCount(int skillID)
	{
		if( skillList.Count > 0 && skillList.ContainsKey(skillID))
		{
			return skillList[skillID].skillCount;
		}
		return -1;
	}
	
	/// <summary>
	/// A count that drops to 0 or below removes the entry; for the default weapon the removal is
	/// refused, so its stored count stays as it was. For example, 3 adjusted by -1 becomes 2, and 1
	/// adjusted by -1 removes the entry.
	/// </summary>
	public void AdjustSkillCount(int skillID, int adjustAmount)
	{
		if( skillList.Count > 0 && skillList.ContainsKey(skillID))
		{
			int newCount = skillList[skillID].skillCount + adjustAmount;
			if( newCount > 0 )
			{
				skillList[skillID].skillCount = newCount;
			}
			else
			{
				RemoveAbility(skillID);
			}
		}
	}

    /// <summary>
    /// Releases the texture asset from the material manager only when one is recorded and the
    /// manager still exists.
    /// </summary>
    public void CleanUp()
    {
        if (textureAsset != string.Empty && MonoSingletonAuto<CardMaterialManager>.ValidInstance())
        {
           MonoSingletonAuto<CardMaterialManager>.Instance.RemoveAsset(textureAsset);
        }
        textureAsset = string.Empty;
    }
    // Update is called once per frame
    void Update()
    {
        
    }

	public void RegisterSkillActiveHUD(HUD_SkillActive hudskillactive)
	{
		skillActiveList.Add(hudskillactive);
	}
	
	/// <summary>
	/// Adds every other registered element's press handler to each element's toggle group.
	/// </summary>
	public void SetUpToggleGroups()
	{
		foreach(HUD_SkillActive x in skillActiveList)
		{
			HUD_PressHandlingSimple p = x.GetComponent<HUD_PressHandlingSimple>();
			foreach(HUD_SkillActive y in skillActiveList)
			{
				HUD_PressHandlingSimple yr = y.GetComponent<HUD_PressHandlingSimple>();
				if(p != yr)
				{
					p.toggleGroup.Add(yr);
				}
			}
		}	
	}
	
	/// <summary>
	/// Index is a position in registration order.
	/// </summary>
	public void PulseSkillActiveHUD(int Index, bool loop = false)
	{
		skillActiveList[Index].PulseMe(loop);
	}
	
	public void SetFriendlyID(int Index, string ID)
	{
		skillActiveList[Index].SetFriendlyID(ID);
	}
	
	public void LoadAbilityCards()
	{
		foreach(HUD_SkillActive x in skillActiveList)
		{
			x.LoadCard();
		}
	}
}
