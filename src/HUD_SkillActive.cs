/*
 * Drives one skill card on the HUD. Initialise places the card by its index, registers it with
 * HUD_3DSkillButton and finds the card mesh, so it must run before LoadCard. SetFriendlyID resets
 * the card's state. For award-type cards it also links the weapon and hooks up press handling.
 * LoadCard requests the small card material, and its callback MaterialLoaded puts a copy on the
 * mesh. Update checks the skill count every frame, and OnEnable reapplies the disabled look.
 */
using System;
using UnityEngine;

public class HUD_SkillActive : MonoBehaviour {
	/// <summary>
	/// Stays -1 until Initialise; InitialiseLayout uses it to place the card.
	/// </summary>
	private int Index = -1;
	private HUD_3DHUDPositioner positioner;
	public ZALVATIA.TimelineController timelineHandler;
	public ZALVATIA.TimelineController timelineHandlerPulse;
	private string friendlyName;
	private string materialAsset;
	private bool materialLoaded = false;
	private Material materialStash = null;
	private Material materialAlphaStash = null;
	private Material newMaterial;
	private Material newMaterialAlpha;
	private MeshRenderer imageMesh;
	private AssetRef materialAssetRef;
	private bool pulsing = false;
	/// <summary>
	/// -1 means no linked weapon; only values above zero turn on ammo checks and make the card
	/// selectable.
	/// </summary>
	private int weaponExternalID = -1;
	private bool outOfAmmo =false;

	private void Start() {
		// The looping pulse starts here only if PulseMe(true) was called before Start ran.
		if(pulsing && timelineHandlerPulse != null) {
			timelineHandlerPulse.PlayRange("Pulse", ZALVATIA.TimelineRange.EndAction.Loop);
		}
	}

	void Update() {
		// outOfAmmo latches, so "Disabled" plays and handlers are cleared only once; only
		// SetFriendlyID resets it.
		if(!outOfAmmo && weaponExternalID > 0) {
			if(HUD_3DSkillButton.Instance.GetSkillCount(weaponExternalID) <= 0) {
				outOfAmmo = true;
				timelineHandler.PlayRange("Disabled");
				ClearPressHandling();
			}
		}
	}

	public void OnEnable()
	{
		if(outOfAmmo) {
			timelineHandler.PlayRange("Disabled");
			ClearPressHandling();
		}
	}

	private void OnDestroy()
	{
		if(newMaterial != null) {
			Destroy(newMaterial);
		}
		if(newMaterialAlpha != null) {
			Destroy(newMaterialAlpha);
		}
	}

	public void Initialise(int _index) {
		Index = _index;
		positioner = GetComponent<HUD_3DHUDPositioner>();

		SetUpScreenPositioner();	// position the card prefab in the screen according to its id
		HUD_3DSkillButton.Instance.RegisterSkillActiveHUD(this);
		imageMesh = Helper.FindInChildren<MeshRenderer>(this, "Image:Card");

	}

	private void InitPressHandling()
	{
		HUD_PressHandlingSimple pressEventObj = gameObject.GetComponent<HUD_PressHandlingSimple>();
		if(pressEventObj != null) {
			pressEventObj.onPressEvent += HandleButtonMessage;
			pressEventObj.SetSelectableMaterialState(weaponExternalID > 0);
		}
	}

	private void ClearPressHandling()
	{
		HUD_PressHandlingSimple pressEventObj = gameObject.GetComponent<HUD_PressHandlingSimple>();
		if(pressEventObj != null) {
			pressEventObj.ResetAllEvents();

		}
	}

	private void HandleButtonMessage(HUD_PressHandlingSimple hudPress) 
	{
		if(hudPress.isToggleType) {
			// While "Disabled" is the active range, toggle presses are ignored, but non-toggle
			// presses still reach SwitchToWeapon.
			if(timelineHandler.ActiveRange != null && timelineHandler.ActiveRange.identifier == "Disabled") {
				return;
			}
			// A toggle pressed down returns to the default weapon; a toggle released falls through
			// and selects the linked weapon.
			if(hudPress.toggleDown) {
				HUD_3DSkillButton.Instance.SwitchToDefaultWeapon();
				return;
			}
		}

		HUD_3DSkillButton.Instance.SwitchToWeapon(weaponExternalID);
	}

	private void SetUpScreenPositioner() {
		if(positioner) {
			positioner.InitialiseLayout(Index);
		}
	}

	public void PulseMe(bool loop = false) {
		pulsing = loop;
		if(timelineHandlerPulse && !outOfAmmo) {

			if(!loop) {
				timelineHandlerPulse.PlayRange("Pulse", false);
			} else {
				timelineHandlerPulse.PlayRange("Pulse", ZALVATIA.TimelineRange.EndAction.Loop, false);
			}
		}
	}

	public void SetFriendlyID(string ID) {
		friendlyName = ID;
		pulsing = false;
		outOfAmmo = false;
		weaponExternalID = -1;
		// Clearing first drops handlers left from the previous card; InitPressHandling adds them
		// back only for award cards.
		ClearPressHandling();
		AbilityCardDefinition def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(ID) as AbilityCardDefinition;
		if(def != null ) {
			if(def.actionType == "awardPrimary" || def.actionType == "awardSecondary") {
				if(def.awardExIDs != null && def.awardExIDs.Length > 0) {
					// Only the first ID is linked: for awardExIDs {7, 9}, weapon 7 is used.
					weaponExternalID = def.awardExIDs[0];
					InitPressHandling();
				}
			}
		}
		if(timelineHandler != null) {
			timelineHandler.PlayRange("Default");
		}
	}

	public void LoadCard() {

		if(imageMesh != null) {
			// The mesh stays hidden until AssignMaterialToCard succeeds, so a failed load leaves
			// no stale image.
			imageMesh.enabled = false;
		}
		if(friendlyName != null && friendlyName != string.Empty) {
			materialLoaded = false;
			materialAsset = MonoSingletonAuto<CardDefinitionManager>.Instance.RequestCardImageMaterialPath(friendlyName, CardDefinitionManager.CardGFXType.Small);
			if(materialAsset != null) {
				bool loaded = MonoSingletonAuto<CardMaterialManager>.Instance.LoadAsset(materialAsset, MaterialLoaded, CardDefinitionManager.CardGFXType.Small);
			}
		}
	}

	public void MaterialLoaded(AssetRef aref)
	{
		materialAssetRef = aref;
		if(!string.Equals(materialAsset, aref.AssetPath, StringComparison.OrdinalIgnoreCase)) {
			return;
		}
		// With no asset, the path is unloaded and its loading flag is cleared.
		if(aref.Asset == null) {
			MonoSingletonAuto<CardMaterialManager>.Instance.UnLoadAsset(aref.AssetPath);
			MonoSingletonAuto<CardMaterialManager>.Instance.ClearLoadingFlag(aref.AssetPath);
		} else {
			// If AddAsset returns false, the asset is unloaded and the card stays hidden.
			bool added = MonoSingletonAuto<CardMaterialManager>.Instance.AddAsset(aref.AssetPath);
			if(added) {
				materialAsset = aref.AssetPath;
				materialLoaded = true;
				AssignMaterialToCard(aref);
			} else {
				MonoSingletonAuto<CardMaterialManager>.Instance.UnLoadAsset(aref.AssetPath);
			}
		}
	}

	private void AssignMaterialToCard(AssetRef aref)
    {
		if(newMaterial != null) {
			Destroy(newMaterial);
		}
		if(newMaterialAlpha != null) {
			Destroy(newMaterialAlpha);
		}
		materialStash = null;
		materialAlphaStash = null;

		// Copying the loaded material means the shader change below affects only this card, not
		// the shared asset.
		newMaterial = new Material(aref.Asset as Material);
		newMaterialAlpha = new Material(aref.Asset as Material);

        if(newMaterial != null && newMaterialAlpha != null) {
			// assign new material
			if(imageMesh != null) {
				// materialStash keeps the mesh's previous material.
				materialStash = imageMesh.sharedMaterial;
				imageMesh.material = newMaterial;
				imageMesh.material.shader = Shader.Find("ZALVATIA/GUI/Transparent");
				imageMesh.enabled = true;

			}
        }
    }
}
