/*
 * Loads and unloads groups of weapon assets for the crew, for enemies and for the player's modular
 * weapon. It builds weapon GameObjects and warms projectile pools once a level is ready. The
 * nested CraftingEditor keeps one CraftingWeapon per craft weapon type: a list of candidate
 * CraftingParts per part type and the friendly ID selected for each type. The editor steps through
 * parts and weapons, loads the selected parts in a coroutine, composes a MetaWeaponRoot from their
 * prefabs and frees the assets of parts no longer selected. Equipping sends a craft request
 * through the profile and rolls the selection back if the request reports an error. OnCreate
 * registers the level-ready listener and fills the editor's maps through BuildCraftingMaps, and
 * the static API caches FindAffordablePart's result for the other static getters.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using ZALVATIA;
using static ZALVATIA.Utils;
using UnityEngine;

// serves up weapons and manages the loading/unloading of weapon assets


public sealed partial class WeaponManager : MonoSingletonAuto<WeaponManager>
{
    /// <summary>
    /// Current crew weapon blob. LoadCrewWeaponsAsync replaces it only after the new blob has
    /// loaded, and UnloadLevelWeapons_Async unloads it and sets it to null.
    /// </summary>
    AssetBlob crewWeaponAssets = null;
    /// <summary>
    /// Current enemy weapon blob. It has the same replace-after-load and unload rules as
    /// crewWeaponAssets.
    /// </summary>
    AssetBlob enemyWeaponAssets = null;
    public string selectBestBonusType;
    /// <summary>
    /// Cached result of GetAffordablePart. A value below zero means nothing is cached, and the
    /// static getters then return an empty string.
    /// </summary>
    public int bestPartExternalID = -1;
    public string bestPartWeaponType = string.Empty;
    /// <summary>
    /// This weapon ID is always the first one EnumerateCrewWeaponIDs adds, so it is loaded and
    /// pool-warmed with every crew set.
    /// </summary>
    public static int DefaultUIPlayerWeapon = 1000;

    // The crafting map
    private Dictionary<string, CraftingWeapon> weaponTypeToCraftWeaponMap;

    // The crafting editor
    CraftingEditor craftingEditor = new CraftingEditor();

    // The player meta weapons (each weapon type uses a separate asset blob)
    private Dictionary<string, AssetBlob> playerWeaponTypeAssets = new Dictionary<string, AssetBlob>();

    /// <summary>
    /// Reads the editor through the singleton instance, so static callers share one editor and its
    /// selection state.
    /// </summary>
    public static CraftingEditor GetCraftingEditor()
    {
        return WeaponManager.Instance.craftingEditor;
    }

    /// <summary>
    /// Wraps one craft part card definition, found by friendly ID. It holds asset references for
    /// the part's prefab and, for every part type except Skin, for the transition prefab of that
    /// part type.
    /// </summary>
    public class CraftingPart 
    {
        WeaponCraftPartCardDefinition cardDefinition;
        AssetRef assetRef;
        AssetRef transitionAssetRef;
        string friendlyID = string.Empty;

        public CraftingPart(string _friendlyID)
        {
            friendlyID = _friendlyID;
            // The friendly ID must resolve to a WeaponCraftPartCardDefinition, because the
            // following lines read fields of the cast result.
            cardDefinition = CardDefinitionManager.Instance.CardDefinitionFromFriendlyIDType(friendlyID, typeof(WeaponCraftPartCardDefinition)) as WeaponCraftPartCardDefinition;
            // The asset is only looked up here. LoadPartAsync calls LoadAsset when this reference
            // is null or not yet loaded.
            assetRef = AssetManager.FindAsset(cardDefinition.prefabPath);
            
            // Don't load to a transition asset for the skin version
            if (cardDefinition.partType != CraftWeaponPartTypes.Skin.ToString())
            {
                // CraftPartTransitionAssetName uses only the part type, so parts of the same type
                // on different weapons share one transition asset.
                transitionAssetRef = AssetManager.FindAsset(WeaponManager.Instance.CraftPartTransitionAssetName(cardDefinition.type, cardDefinition.partType));
            }
        }

        public string FriendlyID()
        {
            return friendlyID;
        }

        /// <summary>
        /// Compares prefab paths instead of friendly IDs, so two distinct parts can share one
        /// asset. FlushUnusedPartAssets relies on this so it does not unload an asset the selected
        /// part also uses.
        /// </summary>
        public bool IsDuplicateAsset(CraftingPart otherPart)
        {
            return (cardDefinition.prefabPath == otherPart.cardDefinition.prefabPath);
        }

        /// <summary>
        /// True only when the prefab reference exists and is loaded and, for non-skin parts, a
        /// transition reference exists. The transition's own Loaded flag is not checked here.
        /// </summary>
        public bool Loaded()
        {
            if (assetRef == null || (transitionAssetRef == null && cardDefinition.partType != CraftWeaponPartTypes.Skin.ToString()))
            {
                return false;
            }
            if (!assetRef.Loaded)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the prefab first and then the transition, waiting one frame at a time until each
        /// reports Loaded. If LoadAsset returns null, the coroutine ends early, so a failed prefab
        /// load also leaves the transition unrequested.
        /// </summary>
        public IEnumerator LoadPartAsync()
        {
			// A reference that exists but is not loaded is replaced by a fresh LoadAsset result
			// instead of being waited on.
			if (assetRef == null || !assetRef.Loaded )
			{
				assetRef = AssetManager.LoadAsset(cardDefinition.prefabPath, true);
				if (assetRef == null)
				{
					yield break;
				}
				while (!assetRef.Loaded)
				{
					yield return null;
				}
			}

            // A transition reference already found in the constructor is kept as it is. Only a
            // missing one is loaded, and skins never get one.
            if (transitionAssetRef == null && cardDefinition.partType != CraftWeaponPartTypes.Skin.ToString())
            {
                transitionAssetRef = AssetManager.LoadAsset(WeaponManager.Instance.CraftPartTransitionAssetName(cardDefinition.type, cardDefinition.partType), true);
                if (transitionAssetRef == null)
                {
                    yield break;
                }
                while (!transitionAssetRef.Loaded)
                {
                    yield return null;
                }
            }
        }

        public string RarityName()
        {
            return cardDefinition.rarity;
        }

        public string PartTypeName()
        {
            return cardDefinition.partType;
        }

        public AssetRef GetAssetRef()
        {
            return assetRef;
        }

        /// <summary>
        /// Unloads only the prefab and clears the reference, so a later LoadPartAsync loads it
        /// again. The transition reference is left alone because other parts of the same type share
        /// it.
        /// </summary>
        public void FreeAssetRef()
        {
            if (assetRef != null)
            {
                assetRef.UnloadAsset();
                assetRef = null;
            }
        }

        /// <summary>
        /// EnumerateCraftingParts keeps only parts that pass this check, so the part lists never
        /// hold a part whose prefab path has no asset.
        /// </summary>
        public bool AssetExists()
        {
            return AssetManager.AssetExists(cardDefinition.prefabPath);
        }

        public WeaponCraftPartCardDefinition CardDef()
        {
            return cardDefinition;
        }
    }

    /// <summary>
    /// State of one craft weapon type: its composed root, the candidate parts per part type, and
    /// the selected friendly ID per part type. An empty string in the selection map means that type
    /// has no candidates.
    /// </summary>
    public class CraftingWeapon
    {
        public MetaWeaponRoot weaponRoot;
        public Dictionary<string, IList<CraftingPart>> partTypeToCraftingPartsMap = new Dictionary<string, IList<CraftingPart>>();  // list of parts (body, barrels, etc) for our weapons
        public Dictionary<string, string> partTypeToCurrentPartMap = new Dictionary<string, string>(); // name of the selected part of the given type

        /// <summary>
        /// Walks every CraftWeaponPartTypes name. For each one it unloads the loaded prefab of
        /// every part that is not selected, unless that part shares its prefab path with the
        /// selected part. Both maps are indexed by every part type name, so both need an entry for
        /// each name, as BuildCraftingMaps provides. A missing key throws KeyNotFoundException.
        /// </summary>
        public void FlushUnusedPartAssets()
        {
            IList<string> enumNames = EnumHelper.EnumNames(typeof(CraftWeaponPartTypes));
            foreach (string partType in enumNames)
            {
                if (partTypeToCraftingPartsMap[partType] != null)
                {
                    // This is null when the selection is empty or not in the list. In that case
                    // every other loaded part of this type is freed.
                    CraftingPart currPart = CurrentPart(partType);
                    foreach (CraftingPart part in partTypeToCraftingPartsMap[partType])
                    {
                        if (part.FriendlyID() != partTypeToCurrentPartMap[partType])
                        {
                            if (part.GetAssetRef() != null)
                            {
                                if (part.GetAssetRef().Loaded)
                                {
                                    if (currPart == null || !part.IsDuplicateAsset(currPart))
                                    {
                                        part.FreeAssetRef();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the friendly ID of the wrapped-around previous part. It relies on PreviousPart's
        /// rules.
        /// </summary>
        public string GetPreviousPart(string partType, string currentPart)
        {
            return PreviousPart(partType, currentPart).FriendlyID();
        }

        /// <summary>
        /// Returns the friendly ID of the wrapped-around next part. It relies on NextPart's rules.
        /// </summary>
        public string GetNextPart(string partType, string currentPart)
        {
            return NextPart(partType, currentPart).FriendlyID();
        }

        /// <summary>
        /// Steps back one place with wraparound. Example: with three parts and the current one at
        /// index 0, the index becomes -1 and wraps to 2. A current ID that is not in the list also
        /// yields a negative index, which wraps to the last part. The list must not be empty, or
        /// the final index is -1.
        /// </summary>
        public CraftingPart PreviousPart(string partType, string currentPart)
        {
            IList<CraftingPart> partList = partTypeToCraftingPartsMap[partType];
            int currIndex = partList.FindIndex(0, x => { return (x.FriendlyID() == currentPart); });
            int nextIndex = currIndex - 1;
            if (nextIndex < 0)
            {
                 nextIndex = partList.Count - 1;
            }
            return partList[nextIndex];
        }

        /// <summary>
        /// Steps forward one place with wraparound. Example: with three parts and the current one
        /// at index 2, the index becomes 3 and wraps to 0. A current ID that is not found gives
        /// index -1, so the result is the first part.
        /// </summary>
        public CraftingPart NextPart(string partType, string currentPart)
        {
            IList<CraftingPart> partList = partTypeToCraftingPartsMap[partType];
            int currIndex = partList.FindIndex(0, x => { return (x.FriendlyID() == currentPart); });
            int nextIndex = currIndex + 1;
            if (nextIndex == partList.Count)
            {
                nextIndex = 0;
            }
            return partList[nextIndex];
        }

        /// <summary>
        /// Looks up the selected friendly ID in this type's list. It returns null when the
        /// selection is empty or names a part that is not in the list.
        /// </summary>
        public CraftingPart CurrentPart(string partType)
        {
            IList<CraftingPart> partList = partTypeToCraftingPartsMap[partType];
            string currPart = partTypeToCurrentPartMap[partType];
            int currIndex = partList.FindIndex(0, x => { return (x.FriendlyID() == currPart); });
            if (currIndex >= 0)
            { 
                return partList[currIndex];
            }
            return null;
        }

        /// <summary>
        /// Does nothing until RefreshCraftWeapon_Async has composed a root.
        /// </summary>
        public void Show(bool state)
        {
            if (weaponRoot)
            {
                weaponRoot.Show(state);
            }
        }

        /// <summary>
        /// Sends RequestUseCraft only when the part card is found in the profile and its weapon
        /// type matches the base card's type. Otherwise del is never called, so callers that roll
        /// back on error get no rollback either. The request carries a one-element array holding
        /// this part's internal ID, and del receives the request's error flag.
        /// </summary>
        public void CommitToProfile(MetaID baseInternalID, int partExternalID, Func<bool, bool> del)
        {
            MetaCard partCard = ProfileManager.Instance.FindCard(partExternalID);
            if (partCard != null)
            {
                MetaCard weaponBaseCard = ProfileManager.Instance.FindCard(baseInternalID);
                WeaponCraftPartCardDefinition craftPartCard = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType(partCard.externalID, typeof(WeaponCraftPartCardDefinition)) as WeaponCraftPartCardDefinition;
                WeaponBaseCardDefinition baseCardDef = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType(weaponBaseCard.externalID, typeof(WeaponBaseCardDefinition)) as WeaponBaseCardDefinition;
                if (craftPartCard.type == baseCardDef.type)
                {
                    List<MetaID> partList = new List<MetaID>();
                    partList.Add(partCard.internalID);
                    ProfileManager.Instance.RequestUseCraft(baseInternalID, partList.ToArray(), (error) =>
                        {
                            if (del != null)
                            {
                                del(error);
                            }
                        }
                    );
                }
            }
        }
    }

    public partial class CraftingEditor
    {
        /// <summary>
        /// Replaced as a whole by Init or InitFromCard. It is keyed by every CraftWeaponTypes name
        /// except None.
        /// </summary>
        public Dictionary<string, CraftingWeapon> weaponTypeToCraftWeaponMap;
        /// <summary>
        /// Parent objects registered through SetWeaponStage. RefreshCraftWeapon_Async reparents the
        /// composed root under the stage for its type, if one is registered.
        /// </summary>
        private Dictionary<string, GameObject> weaponTypeToWeaponStageMap = new Dictionary<string, GameObject>();
        /// <summary>
        /// Filled by RefreshCraftWeapon_Async. GetWeaponRoot throws for a type that has not been
        /// refreshed yet.
        /// </summary>
        private Dictionary<string, GameObject> weaponTypeToWeaponRootMap = new Dictionary<string, GameObject>();

        /// <summary>
        /// Most editor methods index weaponTypeToCraftWeaponMap with this value, so it must name a
        /// key that was built, and never None.
        /// </summary>
        public string editingWeaponType = string.Empty;
        public string editingPartType = string.Empty;

        /// <summary>
        /// Set when Refresh_Async starts and cleared only by the callback at the end of the refresh
        /// coroutine.
        /// </summary>
        private bool busy;

        private GameObject weaponRoot;

        /// <summary>
        /// Builds the maps from the player's own profile, then starts editing the player's meta
        /// weapon type on the Body part.
        /// </summary>
        public void Init()
        {
            weaponTypeToCraftWeaponMap = WeaponManager.Instance.BuildCraftingMaps();
            editingWeaponType = MetaWeaponManager.Instance.PlayerMetaWeaponType();
            editingPartType = CraftWeaponPartTypes.Body.ToString();
        }

        /// <summary>
        /// Builds the maps from a given base card and card list. The edited weapon type is the base
        /// card's friendly ID cut at its first "Base". Example: "RifleBase" gives "Rifle". If the
        /// ID does not end in "Base", or "Base" is found at index 0, editingWeaponType keeps its
        /// previous value.
        /// </summary>
        public void InitFromCard(MetaCard weaponBaseCard, List<MetaCard> profileCardList)
        {
            weaponTypeToCraftWeaponMap = WeaponManager.Instance.BuildCraftingMaps(weaponBaseCard, profileCardList);
            string friendlyID = CardDefinitionManager.Instance.ExternalIDToFriendlyID(weaponBaseCard.externalID);
            if (friendlyID.EndsWith("Base")) // should be
            {
                int baseIndex = friendlyID.IndexOf("Base");
                if (baseIndex > 0)
                {
                    editingWeaponType = friendlyID.Substring(0, baseIndex);
                }
            }
            editingPartType = CraftWeaponPartTypes.Body.ToString();
        }

        /// <summary>
        /// Flushes each root's part map before destroying its GameObject. The root is nulled so the
        /// next refresh composes a new one. The stage and root maps are not cleared.
        /// </summary>
        public void DestroyWeaponObjects()
        {
            if (weaponTypeToCraftWeaponMap != null && weaponTypeToCraftWeaponMap.Values != null)
            {
                foreach (CraftingWeapon w in weaponTypeToCraftWeaponMap.Values)
                {
                    if ((w != null) && (w.weaponRoot != null))
                    { 
                        w.weaponRoot.FlushWeaponPartMap();
                        GameObject.Destroy(w.weaponRoot.gameObject);
                        w.weaponRoot = null;
                    }
                }
            }
        }

        public void SetWeaponStage(string weaponType, GameObject go)
        {
            weaponTypeToWeaponStageMap[weaponType] = go;
        }

        /// <summary>
        /// Throws KeyNotFoundException when no stage was registered for the type.
        /// </summary>
        public GameObject GetWeaponStage(string weaponType)
        {
            return weaponTypeToWeaponStageMap[weaponType];
        }

        public GameObject GetWeaponRoot(string weaponType)
        {
            return weaponTypeToWeaponRootMap[weaponType];
        }

        /// <summary>
        /// Throws when editingWeaponType is not a key, for example while it is still empty.
        /// </summary>
        public CraftingWeapon EditingWeapon()
        {
            return weaponTypeToCraftWeaponMap[editingWeaponType];
        }

        public WeaponCraftPartCardDefinition GetEquippedWeaponPartCard()
        {
            return WeaponManager.Instance.GetEquippedWeaponPartCard(editingWeaponType, editingPartType);
        }

        /// <summary>
        /// Picks the profile base card whose type matches the part; if several match, the last one
        /// wins. It sets the selection before the request is answered, then on error restores the
        /// previous part or removes the entry if there was none. Nothing changes if the part card
        /// is not owned or no base card matches.
        /// </summary>
        public void EquipPart(WeaponCraftPartCardDefinition partDef)
        {
            MetaCard[] baseWeaponCards = ProfileManager.Instance.WeaponBaseCards();
            MetaCard weaponBaseCard = null;
            foreach (MetaCard w in baseWeaponCards)
            {
                WeaponBaseCardDefinition baseCardDef = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType(w.externalID, typeof(WeaponBaseCardDefinition)) as WeaponBaseCardDefinition;
                if ((baseCardDef != null) && (baseCardDef.type == partDef.type))
                {
                    weaponBaseCard = w;
                }
            }
            if (weaponBaseCard != null)
            {
                // The indexer throws if the part's weapon type is not a key. The null check covers
                // only a null value stored under a key.
                CraftingWeapon savedWeap = weaponTypeToCraftWeaponMap[partDef.type];
                if (savedWeap != null)
                {
                    MetaCard partCard = ProfileManager.Instance.FindCard(partDef.externalID);
                    if (partCard != null)
                    { 
                        string prevPart;
                        // TryGetValue leaves prevPart null when there was no entry, and the
                        // rollback below uses that to remove the key instead of restoring a value.
                        savedWeap.partTypeToCurrentPartMap.TryGetValue(partDef.partType, out prevPart);
                        savedWeap.partTypeToCurrentPartMap[partDef.partType] = partDef.friendlyID;
                        savedWeap.CommitToProfile(weaponBaseCard.internalID, partDef.externalID, (error) =>
                            {
                                if (error)
                                {
                                    if (prevPart != null)
                                    {
                                        savedWeap.partTypeToCurrentPartMap[partDef.partType] = prevPart;
                                    }
                                    else
                                    {
                                        savedWeap.partTypeToCurrentPartMap.Remove(partDef.partType);
                                    }
                                }
                                return true;
                                }
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the edited weapon's selections with the profile. It reads the base card's Data, a
        /// list of part internal IDs, and selects each listed part under its part type. If the card
        /// lists no parts, each type falls back to its first candidate or an empty string. Nothing
        /// happens while the edited type is None.
        /// </summary>
        public void SelectEquippedPart()
        {
            CraftingWeapon ourWeap = weaponTypeToCraftWeaponMap[editingWeaponType];
            MetaCard[] baseWeaponCards = ProfileManager.Instance.WeaponBaseCards();
            if (editingWeaponType != CraftWeaponTypes.None.ToString())
            {
                // Base cards follow the naming rule weapon type plus "Base".
                string baseFriendlyID = editingWeaponType + "Base";
                List<MetaID> partsList = new List<MetaID>();
                foreach (MetaCard w in baseWeaponCards)
                {
                    string currFriendlyID = CardDefinitionManager.Instance.ExternalIDToFriendlyID(w.externalID);
                    if ((currFriendlyID == baseFriendlyID) && (w.Data != null))
                    {
                        foreach (string s in w.Data)
                        { 
                            partsList.Add(new MetaID(s));
                        }
                        // Only the first base card with a matching friendly ID is read.
                        break;
                    }
                }
                if (partsList.Count > 0)
                {
                    foreach (MetaID p in partsList)
                    {
                        MetaCard currPartCard = ProfileManager.Instance.FindCard(p);
                        WeaponCraftPartCardDefinition partCardDef = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType(currPartCard.externalID, typeof(WeaponCraftPartCardDefinition)) as WeaponCraftPartCardDefinition;
                        foreach (KeyValuePair<string, IList<CraftingPart>> partTypeMap in ourWeap.partTypeToCraftingPartsMap)
                        {
                            // This only checks that the part's type is a key in the map. The part
                            // card's weapon type is not compared with the edited type.
                            if (partTypeMap.Key == partCardDef.partType)
                            {
                                ourWeap.partTypeToCurrentPartMap[partTypeMap.Key] = partCardDef.friendlyID;
                                break;
                            }
                        }
                    }
                }
                else
                { 
                    foreach (KeyValuePair<string, IList<CraftingPart>> partTypeMap in ourWeap.partTypeToCraftingPartsMap)
                    {
                        ourWeap.partTypeToCurrentPartMap[partTypeMap.Key] = ((partTypeMap.Value != null) && (partTypeMap.Value.Count > 0)) ? partTypeMap.Value[0].FriendlyID() : string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Changes only the selection map. The part's asset is not loaded until Refresh_Async runs.
        /// </summary>
        public void SelectNextPart()
        {
            CraftingWeapon ourWeap = weaponTypeToCraftWeaponMap[editingWeaponType];
            string currPartType = editingPartType; // lockdown
            CraftingPart nextPart = NextPart();
            ourWeap.partTypeToCurrentPartMap[currPartType] = nextPart.FriendlyID();
        }

        /// <summary>
        /// Mirrors SelectNextPart but moves backwards, with PreviousPart's wraparound.
        /// </summary>
        public void SelectPreviousPart()
        {
            CraftingWeapon ourWeap = weaponTypeToCraftWeaponMap[editingWeaponType];
            string currPartType = editingPartType;
            CraftingPart nextPart = PreviousPart();
            ourWeap.partTypeToCurrentPartMap[currPartType] = nextPart.FriendlyID();
        }

        /// <summary>
        /// Gives the zero-based position of the selection and the list size. Example: the third of
        /// five parts gives 2 and 5. The position is negative when the selection is not in the
        /// list.
        /// </summary>
        public void GetPartCounts(out int currPartCount, out int numParts)
        {
            CraftingWeapon ourWeap = weaponTypeToCraftWeaponMap[editingWeaponType];
            IList<CraftingPart> partList = ourWeap.partTypeToCraftingPartsMap[editingPartType];
            string currPart = ourWeap.partTypeToCurrentPartMap[editingPartType];
            currPartCount = partList.FindIndex(0, x => { return x.FriendlyID() == currPart; });
            numParts = partList.Count();
        }

        /// <summary>
        /// Returns null when the selection for the edited part type is empty or unknown, so the
        /// methods below that call FriendlyID on it need a valid selection.
        /// </summary>
        public CraftingPart CurrentPart()
        {
            CraftingWeapon ourWeap = weaponTypeToCraftWeaponMap[editingWeaponType];
            string currPartType = editingPartType; // lockdown
            return ourWeap.CurrentPart(currPartType);
        }

        public string CurrentPartID()
        {
            return CurrentPart().FriendlyID();
        }

        /// <summary>
        /// Converts the current part's friendly ID to its external ID through the card definition
        /// manager.
        /// </summary>
        public int CurrentPartExternalID()
        {
            int externalID = CardDefinitionManager.Instance.FriendlyIDTypeToExternalID(this.CurrentPart().FriendlyID(), typeof(WeaponCraftPartCardDefinition));
            return externalID;
        }

        /// <summary>
        /// Prefers the localized text under "WEPPART_" plus the friendly ID. Otherwise it strips
        /// every occurrence of the part's rarity name and of the edited weapon type. Example:
        /// "RareRifleScope" with rarity "Rare" and type "Rifle" gives "Scope".
        /// </summary>
        public string CurrentPartName()
        {
            // first attempt to get a named header, if we have one:
            string name = "WEPPART_" + this.CurrentPart().FriendlyID();
            if (TextManager.GetHasMessage(name))
            {
                return TextManager.Msg(name);
            }

            string str = this.CurrentPart().FriendlyID();
            str = str.Replace(this.CurrentPart().RarityName(), string.Empty);
            str = str.Replace(editingWeaponType, string.Empty);

            return str;
        }

        /// <summary>
        /// Looks at the part after the selection without changing the selection.
        /// </summary>
        public CraftingPart NextPart()
        {
            CraftingWeapon ourWeap = weaponTypeToCraftWeaponMap[editingWeaponType];
            string currPartType = editingPartType; // lockdown
            return ourWeap.NextPart(currPartType, ourWeap.partTypeToCurrentPartMap[currPartType]);
        }

        /// <summary>
        /// Looks at the part before the selection without changing the selection.
        /// </summary>
        public CraftingPart PreviousPart()
        {
            CraftingWeapon ourWeap = weaponTypeToCraftWeaponMap[editingWeaponType];
            string currPartType = editingPartType; // lockdown
            return ourWeap.PreviousPart(currPartType, ourWeap.partTypeToCurrentPartMap[currPartType]);
        }

        /// <summary>
        /// Runs the refresh on the host's managed coroutine manager. The callback clears busy
        /// before calling del, so del already sees Busy() as false.
        /// </summary>
        public void Refresh_Async(ICoroutineManager coroutineHost, Func<bool> del)
        {
            busy = true;
            coroutineHost.GetCoroutineManager().StartManagedCoroutine(RefreshCraftWeapon_Async(editingWeaponType, 
                () =>
                { 
                    busy = false;
                    if (del != null)
                    {
                        del();
                    }
                    return true;
                }));
        }

        /// <summary>
        /// Loads every selected part one after another, each as a coroutine on WeaponManager that
        /// is waited on. It then recomposes the existing root, or creates one, from the selected
        /// friendly IDs, parents it under the stage, and records it. Unselected assets are flushed
        /// only after composition, so a part that was just swapped out is freed once the new root
        /// no longer uses it.
        /// </summary>
        IEnumerator RefreshCraftWeapon_Async(string weaponType, Func<bool> del)
        {
            CraftingWeapon weapon = weaponTypeToCraftWeaponMap[weaponType];
            // The keys are copied to an array before the loop yields across frames.
            foreach (string partType in weapon.partTypeToCurrentPartMap.Keys.ToArray())
            {
                CraftingPart part = weapon.CurrentPart(partType);
                if (part != null)
                {
                    yield return WeaponManager.Instance.StartCoroutine(part.LoadPartAsync());
                }
            }
            weapon.weaponRoot = WeaponManager.Instance.ComposeMetaWeaponAndTransitions(weaponType, weapon.weaponRoot, weapon.partTypeToCurrentPartMap.Values.ToArray());
            GameObject stage;
            if (weaponTypeToWeaponStageMap.TryGetValue(weaponType, out stage))
            {
                // With worldPositionStays false the root keeps its local values, so a newly
                // created root sits at the stage's origin.
                weapon.weaponRoot.transform.SetParent(stage.transform, false);
            }
            weaponTypeToWeaponRootMap[weaponType] = weapon.weaponRoot.gameObject;
            weapon.FlushUnusedPartAssets();
            del();
        }

        /// <summary>
        /// Scans forward from the current key with wraparound and stops at the first type listed in
        /// availableWeaponTypes. Example: with four keys and the current one at index 3, i = 1
        /// gives index 0. If no other type is available, the selection stays unchanged. The order
        /// of the dictionary's keys is the order of the weapons.
        /// </summary>
        public void SelectNextWeapon()
        {
            string[] weaponKeys = weaponTypeToCraftWeaponMap.Keys.ToArray();
            int currIndex = weaponKeys.FindIndex(0, x => { return x == editingWeaponType; });
            for (int i = 1; i < weaponKeys.Length; i++)
            {
                int index = (currIndex + i) % weaponKeys.Length;
                if (MetaConstsManager.metaConsts.availableWeaponTypes.Contains(weaponKeys[index]))
                {
                    editingWeaponType = weaponKeys[index];
                    break;
                }
            }
        }

        /// <summary>
        /// Adding Length - i modulo Length steps backwards. Example: with four keys and the current
        /// one at index 0, i = 3 checks index 3, then i = 2 checks index 2. The current type itself
        /// is never rechecked.
        /// </summary>
        public void SelectPreviousWeapon()
        {
            string[] weaponKeys = weaponTypeToCraftWeaponMap.Keys.ToArray();
            int currIndex = weaponKeys.FindIndex(0, x => { return x == editingWeaponType; });
            for (int i = weaponKeys.Length - 1; i > 0; i--)
            {
                int index = (currIndex + i) % weaponKeys.Length;
                if (MetaConstsManager.metaConsts.availableWeaponTypes.Contains(weaponKeys[index]))
                {
                    editingWeaponType = weaponKeys[index];
                    break;
                }
            }
        }

        /// <summary>
        /// Reports whether a refresh started by Refresh_Async is still running.
        /// </summary>
        public bool Busy()
        {
            return busy;
        }

        /// <summary>
        /// Considers parts of weaponType that are not in the profile and for whose rarity
        /// HasCompleteBaseWeapon returns zero or less. From each one's damageString it parses the
        /// number after bonusType as the score and the number after "BASE" as the base value. The
        /// highest score wins, and the base value breaks ties. The winner becomes the selection for
        /// its type and its part type is returned. A part with score 0 and base 0 never beats the
        /// starting values, so null is returned if nothing scores higher.
        /// </summary>
        public string FindBestPart(string weaponType, string bonusType)
        {
            float bestScore = 0.0f;
            float bestBase = 0.0f;
            int bestPart = -1;
            string bestPartType = null;
            string bestPartFriendlyName = null;

            CraftingWeapon savedWeap = weaponTypeToCraftWeaponMap[weaponType];

            IList<string> enumNames = EnumHelper.EnumNames(typeof(CraftWeaponPartTypes));
            foreach (string partType in enumNames)
            {
                foreach (CraftingPart part in savedWeap.partTypeToCraftingPartsMap[partType])
                {
                    WeaponCraftPartCardDefinition craftPartCardDef = part.CardDef();
                    MetaCard internalCard = ProfileManager.Instance.FindCard(craftPartCardDef.externalID);
                    if (internalCard == null)
                    {
                        int level = ProfileManager.Instance.HasCompleteBaseWeapon(weaponType, part.RarityName());
                        if (level <= 0)
                        {
                            if (craftPartCardDef != null)
                            {
                                float currScore = 0f;
                                float currBase = 0f;
                                string damageString = craftPartCardDef.damageString;

                                int baseIndex = damageString.IndexOf("BASE");
                                if (baseIndex >= 0)
                                {
                                    // The offset 5 skips the four letters of "BASE" and one
                                    // separator. Example: "BASE +12 FIRE +5" gives "+12 FIRE +5",
                                    // then "12" after the sign and the space are removed, then 12.
                                    string baseString = damageString.Substring(baseIndex + 5);
                                    if (baseString.StartsWith("+"))
                                    {
                                        baseString = baseString.Substring(1);
                                    }
                                    int nextSpace = baseString.IndexOf(" ");
                                    if (nextSpace >= 0) // expect this
                                    { 
                                        baseString = baseString.Substring(0, nextSpace);
                                    }
                                    // Text that does not parse counts as 0 and does not stop the
                                    // scan.
                                    if (!float.TryParse(baseString, out currBase))
                                    {
                                        currBase = 0f;
                                    }
                                }

                                // check for our bonus
                                baseIndex = damageString.IndexOf(bonusType);
                                if (baseIndex >= 0)
                                {
                                    // This skips bonusType and one separator. Continuing the
                                    // example with bonusType "FIRE", the remaining "+5" has no
                                    // space after it and parses as 5.
                                    string bonusString = damageString.Substring(baseIndex + bonusType.Length+1);
                                    if (bonusString.StartsWith("+"))
                                    {
                                        bonusString = bonusString.Substring(1);
                                    }
                                    int nextSpace = bonusString.IndexOf(" ");
                                    if (nextSpace >= 0)
                                    {
                                        bonusString = bonusString.Substring(0, nextSpace);
                                    }
                                    if (!float.TryParse(bonusString, out currScore))
                                    {
                                        currScore = 0f;
                                    }

                                }
                                // A strictly higher score wins. An equal score wins only with a
                                // strictly higher base, so among exact ties the first part found
                                // is kept.
                                if ((currScore > bestScore) || ((currScore == bestScore) && (currBase > bestBase)))
                                {
                                    bestScore = currScore;
                                    bestBase = currBase;
                                    bestPart = craftPartCardDef.externalID;
                                    bestPartType = partType;
                                    bestPartFriendlyName = craftPartCardDef.friendlyID;

                                }
                            }
                        }
                    }
                }
            }
            // The selection changes only when some part won. bestPartType stays null otherwise.
            if (bestPart != -1)
            {
                savedWeap.partTypeToCurrentPartMap[bestPartType] = bestPartFriendlyName;
            }
            return bestPartType;
        }

        /// <summary>
        /// Works only on the player's meta weapon type, and per part type compares candidates with
        /// the selected part's prices. A cash candidate needs affordable cash, a cash price at
        /// least the current part's, a current part without gold cost, and no gold pick yet. A gold
        /// candidate needs affordable gold, a price above the previous gold pick and at least the
        /// current part's gold price. Later cash picks replace earlier ones without a price
        /// comparison. The result is the external ID, or -1 with an empty weapon type.
        /// </summary>
        public int FindAffordablePart(out string bestPartWeapType)
        {
            int bestPart = -1;
            int goldAmount = 0;
            int cashAmount = 0;
            bestPartWeapType = string.Empty;
            string playerWeaponType = MetaWeaponManager.Instance.PlayerMetaWeaponType();

            if (weaponTypeToCraftWeaponMap.ContainsKey(playerWeaponType))
            {
                CraftingWeapon savedWeap = weaponTypeToCraftWeaponMap[playerWeaponType];
                IList<string> enumNames = EnumHelper.EnumNames(typeof(CraftWeaponPartTypes));
                foreach (string partType in enumNames)
                {
                    string currPartFriendly = savedWeap.partTypeToCurrentPartMap[partType];
                    // The selected part is looked up by friendly ID, while candidates below are
                    // looked up by external ID. Both use the "weapon" context, and only the first
                    // purchase item of each list is read.
                    List<PurchaseItem> currPartPurch = MetaPurchaseManager.Instance.GetPurchaseItemsByCardIDAndContext(currPartFriendly, "weapon");
                    int currPartGold = 0;
                    int currPartCash = 0;
                    if (currPartPurch != null)
                    {
                        if (currPartPurch[0].CanBuyWithCash)
                        {
                            currPartCash = currPartPurch[0].DiscountCashCost;
                        }
                        // A gold price counts only when GoldCost is above 1. Otherwise the current
                        // part is treated as having no gold cost, which leaves cash candidates
                        // open.
                        if ((currPartPurch[0].CanBuyWithGold) && (currPartPurch[0].GoldCost > 1))
                        {
                            currPartGold = currPartPurch[0].DiscountGoldCost;
                        }

                    }

                    foreach (CraftingPart part in savedWeap.partTypeToCraftingPartsMap[partType])
                    {
                        WeaponCraftPartCardDefinition craftPartCardDef = part.CardDef();
                        MetaCard internalCard = ProfileManager.Instance.FindCard(craftPartCardDef.externalID);
                        if (internalCard == null)
                        {
                            int level = ProfileManager.Instance.HasCompleteBaseWeapon(playerWeaponType, part.RarityName());
                            if (level <= 0)
                            {
                                // this part can be bought
                                if (craftPartCardDef != null)
                                {
                                    List<PurchaseItem> bestPurch = MetaPurchaseManager.Instance.GetPurchaseItemsByCardIDAndContext(craftPartCardDef.externalID, "weapon");
                                    if (bestPurch != null)
                                    {
                                        // look for cash first
                                        if ((bestPurch[0].CanBuyWithCash) && 
                                            (ProfileManager.Instance.Cash() >= bestPurch[0].DiscountCashCost) && 
                                            (currPartCash <= bestPurch[0].DiscountCashCost) && 
                                            (currPartGold == 0) &&
                                            (goldAmount == 0))
                                        {
                                            cashAmount = bestPurch[0].DiscountCashCost;
                                            goldAmount = 0;
                                            bestPart = craftPartCardDef.externalID;
                                            bestPartWeapType = playerWeaponType;
                                        }
                                        // Checked after the cash test, so a qualifying gold price
                                        // for the same part replaces a cash pick made just before.
                                        // Its nonzero goldAmount then blocks every later cash
                                        // pick.
                                        if ((bestPurch[0].CanBuyWithGold) && 
                                            (ProfileManager.Instance.Gold() >= bestPurch[0].DiscountGoldCost) && 
                                            (bestPurch[0].DiscountGoldCost > goldAmount) &&
                                            (bestPurch[0].DiscountGoldCost >= currPartGold))
                                        {
                                            goldAmount = bestPurch[0].DiscountGoldCost;
                                            cashAmount = 0;
                                            bestPart = craftPartCardDef.externalID;
                                            bestPartWeapType = playerWeaponType;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bestPart;
        }
    }

    /// <summary>
    /// Init reads the profile and the card definitions, so those managers are used as soon as this
    /// singleton is created.
    /// </summary>
    public override void OnCreate()
    {
        RegisterEventListeners();
        this.craftingEditor.Init();

    }

    /// <summary>
    /// The lambda discards the event's sender and arguments and only calls OnLevelReady.
    /// </summary>
    private void RegisterEventListeners()
    {
        EventSet.EventDelegate eDel;

        eDel = (obj, args) => OnLevelReady();
        EventManager.AddListener("OnLevelReady", eDel);
    }

    private void OnLevelReady()
    {
        // this is for MISSION scene only
        // called once we're definitely on a mission
        // deferred "pre-heat"
        WarmUpProjectileObjectPools();
    }

    /// <summary>
    /// Builds and fully loads a new blob before unloading the previous one, so the old crew set
    /// stays loaded until its replacement is ready. The load time is then logged.
    /// </summary>
    public IEnumerator LoadCrewWeaponsAsync()
    {
        DebugTimeSpan weaponLoadTS = new DebugTimeSpan("Crew weapons loading");

        AssetBlob prevCrewWeapons = crewWeaponAssets;
        var newCrewWeapons = new AssetBlob();
        GetCrewWeapons(newCrewWeapons);
        yield return StartCoroutine(newCrewWeapons.LoadAndYield(false));

        if (prevCrewWeapons != null)
        {
            prevCrewWeapons.Unload();
        }

        crewWeaponAssets = newCrewWeapons;
        weaponLoadTS.Log();
    }

    /// <summary>
    /// Without an active mission the new blob stays empty, yet the previous enemy set is still
    /// unloaded and replaced.
    /// </summary>
    public IEnumerator LoadEnemyWeaponsAsync()
    {
        DebugTimeSpan weaponLoadTS = new DebugTimeSpan("Enemy weapons loading");
        AssetBlob prevEnemyWeapons = enemyWeaponAssets;
        var newEnemyWeapons = new AssetBlob();
        GetEnemyWeapons(newEnemyWeapons);
        yield return StartCoroutine(newEnemyWeapons.LoadAndYield(false));

        if (prevEnemyWeapons != null)
        {
            prevEnemyWeapons.Unload();
        }

        enemyWeaponAssets = newEnemyWeapons;
        weaponLoadTS.Log();
    }

    /// <summary>
    /// Crew weapons load before enemy weapons. The call to UnloadCharacterSelectWeapons after them
    /// currently has no effect.
    /// </summary>
    public IEnumerator LoadLevelWeaponsAsync()
    {
        yield return StartCoroutine(LoadCrewWeaponsAsync());
        yield return StartCoroutine(LoadEnemyWeaponsAsync());
        UnloadCharacterSelectWeapons();
    }

    /// <summary>
    /// Unloads and clears both level blobs at once, and finishes without yielding a frame.
    /// </summary>
    public IEnumerator UnloadLevelWeapons_Async()
    {
        if (crewWeaponAssets != null)
        {
            crewWeaponAssets.Unload();
        }
        if (enemyWeaponAssets != null)
        {
            enemyWeaponAssets.Unload();
        }
        crewWeaponAssets = null;
        enemyWeaponAssets = null;

        yield break;
    }

    public IEnumerator LoadCharacterSelectWeaponsAsync()
    {
        yield break;
    }

    public void UnloadCharacterSelectWeapons()
    {
        // disabled to prevent exception in MetaWeaponRoot that happens if
        // a non-craft weapon gets unloaded erroneously.
    }


    /// <summary>
    /// Adds one asset path for each crew weapon ID that has a non-empty prefab path. Repeated IDs
    /// are passed to AddAsset as they are.
    /// </summary>
    private void GetCrewWeapons(AssetBlob assetBlob)
    {
        var weaponIDs = new List<int>();

        EnumerateCrewWeaponIDs(weaponIDs);

        // requesting weapons
        foreach (var weaponID in weaponIDs)
        {
            var weaponDBItem = WeaponDatabase.GetWeaponByID(weaponID);

            if (weaponDBItem.prefabPath != string.Empty)
            {
                string assetPath = WeaponDatabase.WeaponAssetFullPath(weaponDBItem.prefabPath);

                assetBlob.AddAsset(assetPath);
            }
        }
    }

    /// <summary>
    /// Collects the default UI weapon, the profile's weapon, and the award IDs of equipped ability
    /// cards whose action is awardPrimary or awardSecondary. The list can hold duplicates;
    /// WarmUpProjectileObjectPools removes them with Distinct.
    /// </summary>
    void EnumerateCrewWeaponIDs(List<int> weaponIDs)
    {
        weaponIDs.Add(DefaultUIPlayerWeapon);
        weaponIDs.Add(ProfileManager.Instance.PlayerWeaponID());

        // deal with weapon awards on all available ability cards
        IEnumerable<AbilityCardDefinition> abilityCardDefs = MetaAbilityManager.Instance.EquippedAbilityCardDefs();

        foreach (var abilityCardDef in abilityCardDefs)
        {
            if (abilityCardDef == null)
                continue;

            if (abilityCardDef.actionType == "awardPrimary" || abilityCardDef.actionType == "awardSecondary")
            {
                if (abilityCardDef.awardExIDs != null)
                {
                    foreach (int weaponID in abilityCardDef.awardExIDs)
                    {
                        weaponIDs.Add(weaponID);
                    }
                }
            }
        }

    }


    /// <summary>
    /// Leaves the blob empty when no mission is active, which EnumerateEnemyWeaponIDs needs because
    /// it reads the active mission directly.
    /// </summary>
    private void GetEnemyWeapons(AssetBlob assetBlob)
    {
        if (MissionManager.ActiveMissionInstance == null)
        {
            return;
        }

        var weaponIDs = new List<int>();
        EnumerateEnemyWeaponIDs(weaponIDs);

        // requesting weapons
        foreach (var weaponID in weaponIDs)
        {
            string weaponAssetPath = WeaponDatabase.WeaponAssetPathFromID(weaponID);

            assetBlob.AddAsset(weaponAssetPath);
        }
    }

    /// <summary>
    /// Adds the primary and then the secondary weapon IDs of every enemy card in the active
    /// mission, treating 0 as no weapon. The enemy card sequence is enumerated twice.
    /// </summary>
    void EnumerateEnemyWeaponIDs(List<int> weaponIDs)
    {
        IEnumerable<EnemyCard> allEnemyCards = MissionManager.ActiveMissionInstance.AllEnemyCards();

        weaponIDs.AddRange(allEnemyCards
            .Where(card => (card.weaponID != 0))
            .Select(card => card.weaponID)
            .ToArray());

        weaponIDs.AddRange(allEnemyCards
            .Where(card => (card.secondaryWeaponID != 0))
            .Select(card => card.secondaryWeaponID)
            .ToArray());
    }


    // this should bring in an entire weapon package, if we have CraftWeapon inside of the weapon instance passed
    public GameObject CreateWeapon(WeaponDatabase.WeaponInstance weapInst, Weapon.OwnerType ownerType, int ownerCharacterTypeMask)
    {
        // Craft weapons are composed from the player's meta weapon parts, while other weapons are
        // instantiated from one prefab.
        if (weapInst.CraftWeapon())
        {
            return CreateCraftWeaponPackage(weapInst, ownerType, ownerCharacterTypeMask);
        }
        else
        {
            return CreateWeaponPackage(weapInst, ownerType, ownerCharacterTypeMask);
        }
    }

    // Spawns weapon and returns tied to package
    private GameObject CreateWeaponPackage(WeaponDatabase.WeaponInstance weapInst, Weapon.OwnerType ownerType, int ownerCharacterTypeMask)
    {
        // The prefab must already be loaded, for example by a level blob. If FindAsset returns
        // nothing, an error is logged and null is returned.
        string assetPath = WeaponDatabase.WeaponAssetFullPath(weapInst.prefabPath);

        var assetRef = AssetManager.FindAsset(assetPath);
        if (assetRef != null)
        {
            return CreateWeaponPackage(assetRef.Asset as GameObject, weapInst, ownerType, ownerCharacterTypeMask);
        }

        Debug.LogError("OMG cannot find weapon asset - Weapon Type " + assetPath);

        return null;
    }

    private GameObject CreateWeaponPackage(GameObject weaponPrefab, WeaponDatabase.WeaponInstance weapInst, Weapon.OwnerType ownerType, int ownerCharacterTypeMask)
    {
        var newObject = GameObject.Instantiate(weaponPrefab) as GameObject;
        BindWeaponPackage(newObject, weapInst, ownerType, ownerCharacterTypeMask);
        return newObject;
    }
    /// <summary>
    /// For enemy owners it moves immediate children that have a Renderer to the "Default" layer. It
    /// names the object from the weapon name, prefab name and external ID, then configures the
    /// Weapon component if there is one. A null object is ignored.
    /// </summary>
    public void BindWeaponPackage(GameObject newObject, WeaponDatabase.WeaponInstance weapInst, Weapon.OwnerType ownerType, int ownerCharacterTypeMask)
    {
        if (newObject)
        {
            if (ownerType == Weapon.OwnerType.Enemy)
            {
                int len = newObject.transform.childCount;
                // only immediate kids
                for (int i = 0; i < len; i++)
                {
                    Transform t = newObject.transform.GetChild(i);
                    if (t != null)
                    {
                        var g = t.gameObject;
                        if (g.GetComponent<Renderer>() != null)
                        {
                            g.layer = LayerMask.NameToLayer("Default");
                        }
                    }
                }
            }

            string internalPrefabName = WeaponDatabase.WeaponAssetPrefabName(weapInst.prefabPath);
            newObject.name = weapInst.name + " [" + internalPrefabName + " " + weapInst.externalID + " ]";

            // so we will generally overkill this on all of these but for now it will be simpler
            Weapon w = newObject.GetComponent<Weapon>();
            // Without a Weapon component, only the layer and the name change.
            if(w)
            {
                w.ownerType = ownerType;
                w.ownerTypeMask = ownerCharacterTypeMask;
                w.BindWeaponDB(weapInst);
                w.RegisterWeapon(newObject);
            }

        }
    }

    /// <summary>
    /// Uses the player's meta weapon type and equipped part IDs regardless of which instance is
    /// passed in. It composes a new root, applies the skin's material map when a MetaWeaponSkin is
    /// in the children, binds it, and renames it.
    /// </summary>
    private GameObject CreateCraftWeaponPackage(WeaponDatabase.WeaponInstance weapInst, Weapon.OwnerType ownerType, int ownerCharacterTypeMask)
    {
        var playerMWType = MetaWeaponManager.Instance.PlayerMetaWeaponType();
        var playerWeaponName = "PlayerCraftWeapon_" + playerMWType;
        var prefabIDsEnum = MetaWeaponManager.Instance.EnumeratePlayerMetaWeaponPartExternalIDs();

        var rw = ComposeMetaWeapon(playerWeaponName, null, prefabIDsEnum);
        var newObject = rw.gameObject;
        var skin = newObject.GetComponentInChildren<MetaWeaponSkin>();
        if (skin != null)
        {
            rw.ApplyWeaponSkin(skin.MaterialMap(playerMWType));
        }

        BindWeaponPackage(newObject, weapInst, ownerType, ownerCharacterTypeMask);
        // Overwrites the descriptive name BindWeaponPackage just set.
        newObject.name = playerWeaponName;

        return newObject;
    }

    /// <summary>
    /// Collects crew and enemy weapon IDs, removes repeats, and finds each weapon's projectile set.
    /// For every owner type and ammo type pair it gathers the projectile's PoolObject and its
    /// embedded pool objects, then warms the unique set. Because it reads enemy IDs from the active
    /// mission, it needs a mission to be running.
    /// </summary>
    void WarmUpProjectileObjectPools()
    {
        List<int> weaponIDs = new List<int>();

        EnumerateCrewWeaponIDs(weaponIDs);
        EnumerateEnemyWeaponIDs(weaponIDs);

        int[] uniqueWeaponIDS = weaponIDs.Distinct().ToArray();

        List<PoolObject> poolObjs = new List<PoolObject>();

        foreach (int weaponID in uniqueWeaponIDS)
        {
            var weaponDBItem = WeaponDatabase.GetWeaponByID(weaponID);
            if (weaponDBItem == null) continue;
            // The projectile set name is matched case-insensitively. A name that matches no enum
            // value makes Enum.Parse throw, which ends the warm-up.
            var enumVal = (WeaponResourceHolder.ProjectileSetTypes)Enum.Parse(typeof(WeaponResourceHolder.ProjectileSetTypes), weaponDBItem.projectileSet, true);
            var projSetPrefab = WeaponResourceHolder.ProjectileSetPrefabs(enumVal);

            if (projSetPrefab)
            {
                ProjectileSet set = projSetPrefab.GetComponent<ProjectileSet>();

                if (set)
                {
                    Array ownerTypes = Enum.GetValues(typeof(Weapon.OwnerType));
                    Array ammoTypes = Enum.GetValues(typeof(WeaponDatabase.AmmoType));

                    foreach (Weapon.OwnerType ownerType in ownerTypes)
                    {
                        foreach (WeaponDatabase.AmmoType ammoType in ammoTypes)
                        {
                            var projPrefab = set.GetProjectilePrefab(ownerType, ammoType);

                            if (projPrefab)
                            {
                                PoolObject poolObj = projPrefab.GetComponent<PoolObject>();                  

                                if (poolObj)
                                {
                                    poolObjs.Add(poolObj);
                                }

                                Projectile proj = projPrefab.GetComponent<Projectile>();

                                if (proj != null)
                                {
                                    proj.GetEmbeddedPoolObjects(poolObjs);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Weapons that share a projectile set yield the same pool objects, so duplicates are
        // removed before warming.
        PoolObject[] uniquePoolObjs = poolObjs.Distinct().ToArray();
        SceneManager.ObjectPools.WarmUpObjectPools(uniquePoolObjs);
    }


    // Load in AssetBlob of modular parts for player's meta-weapon (for exporting or equipping)
    public IEnumerator LoadPlayerMetaWeaponAssetsAsync()
    {
        // Each weapon type has its own blob, so switching types keeps other types' blobs loaded
        // until UnloadPlayerMetaWeaponAssets runs.
        var weaponType = MetaWeaponManager.Instance.PlayerMetaWeaponType();
        var assetNames = MetaWeaponManager.Instance.EnumeratePlayerMetaWeaponAssets();

        AssetBlob prevBlob;
        playerWeaponTypeAssets.TryGetValue(weaponType, out prevBlob);
        var partBlob = new AssetBlob(assetNames);
        // The new blob is stored before it finishes loading. The previous blob for this type is
        // unloaded only after the new one is loaded.
        playerWeaponTypeAssets[weaponType] = partBlob;

        yield return StartCoroutine(partBlob.LoadAndYield(false));

        if (prevBlob != null && prevBlob != partBlob)
        {
            prevBlob.Unload();
        }
    }

    // Unload all of the player's meta-weapon asset blobs
    public IEnumerator UnloadPlayerMetaWeaponAssets()
    {
        // Unloads every stored blob, skipping null entries, and empties the map.
        foreach (AssetBlob blob in playerWeaponTypeAssets.Values)
        {
            if (blob != null)
            {
                blob.Unload();
            }
        }
        playerWeaponTypeAssets.Clear();
        yield break;
    }


    /// <summary>
    /// Maps each external ID to an asset name and keeps only prefabs that are already loaded. IDs
    /// without a loaded asset are skipped without a message.
    /// </summary>
    private MetaWeaponRoot ComposeMetaWeapon(string newName, MetaWeaponRoot currentWeapon, IEnumerable<int> externalIDs)
    {
		var weaponPrefabs = new List<GameObject>();
        // get total count of assets from external IDs
		foreach (int externalID in externalIDs)
		{
            string assetName = MetaWeaponManager.Instance.WeaponAssetFromExternalID(externalID);
            var assetRef = AssetManager.FindAsset(assetName);
            if (assetRef != null)
            {
                GameObject prefab = assetRef.Asset as GameObject;
				if (prefab)
				{
					weaponPrefabs.Add(prefab);
				}
            }
		}
		return ComposeMetaWeapon(newName, currentWeapon, weaponPrefabs);
    }

    /// <summary>
    /// Gathers each part's prefab and, for every part type except Skin, its transition prefab.
    /// Missing assets are skipped, so the two lists can differ in length.
    /// </summary>
    private MetaWeaponRoot ComposeMetaWeaponAndTransitions(string newName, MetaWeaponRoot currentWeapon, IEnumerable<string> friendlyIDs)
    {
		var weaponPrefabs = new List<GameObject>();
		var transitionPrefabs = new List<GameObject>();
        // get total count of assets from friendly IDs
		foreach (string friendlyID in friendlyIDs)
		{
			WeaponCraftPartCardDefinition weaponDef = CardDefinitionManager.Instance.CardDefinitionFromFriendlyIDType(friendlyID, typeof(WeaponCraftPartCardDefinition)) as WeaponCraftPartCardDefinition; 

			string assetName = weaponDef.prefabPath;
			var assetRef = AssetManager.FindAsset(assetName);
			if (assetRef != null)
			{
				GameObject prefab = assetRef.Asset as GameObject;
				if (prefab)
				{
					weaponPrefabs.Add(prefab);
				}
			}
			// skin doesn't need a transition
            if (weaponDef.partType != CraftWeaponPartTypes.Skin.ToString())
			{
				assetName = CraftPartTransitionAssetName(weaponDef.type, weaponDef.partType);
				assetRef = AssetManager.FindAsset(assetName);
				if (assetRef != null)
				{
					GameObject prefab = assetRef.Asset as GameObject;
					if (prefab)
					{
						transitionPrefabs.Add(prefab);
					}
				}
			}
		}
		return ComposeMetaWeaponAndTransitions(newName, currentWeapon, weaponPrefabs, transitionPrefabs);
    }

	/// <summary>
	/// Creates a root GameObject with WeaponProjectile and MetaWeaponRoot only when no root is
	/// passed in. newName is used only then, and an existing root is recomposed in place.
	/// </summary>
	private MetaWeaponRoot ComposeMetaWeapon(string newName, MetaWeaponRoot currentWeapon, IEnumerable<GameObject> weaponPrefabs)
	{
			// spawn our new root object 
			if (currentWeapon == null)
			{
                // we need a base gameobject too, used to hold weapon and its projectile components
                GameObject prefab = new GameObject(newName);

                prefab.AddComponent<WeaponProjectile>();
                currentWeapon = prefab.AddComponent<MetaWeaponRoot>();

                prefab.transform.localPosition = Vector3.zero;
            }

			currentWeapon.ComposeWeapon(weaponPrefabs);
		return currentWeapon;
	}

    /// <summary>
    /// Same creation rule as ComposeMetaWeapon, but the root composes both the part prefabs and the
    /// transition prefabs.
    /// </summary>
    private MetaWeaponRoot ComposeMetaWeaponAndTransitions(string newName, MetaWeaponRoot currentWeapon, IEnumerable<GameObject> weaponPrefabs, IEnumerable<GameObject> transitionPrefabs)
    {
            // spawn our new root object 
            if (currentWeapon == null)
            {
                // we need a base gameobject too, used to hold weapon and its projectile components
                GameObject prefab = new GameObject(newName);

                prefab.AddComponent<WeaponProjectile>();
                currentWeapon = prefab.AddComponent<MetaWeaponRoot>();

                prefab.transform.localPosition = Vector3.zero;
            }

            currentWeapon.ComposeWeaponAndTransitions(weaponPrefabs, transitionPrefabs);
        return currentWeapon;
    }

    /// <summary>
    /// Finds the profile's base card for wepType and returns the first part in its Data whose part
    /// type matches. It returns null for None, for no base card, or for no matching part. Only the
    /// first matching base card is searched.
    /// </summary>
    public WeaponCraftPartCardDefinition GetEquippedWeaponPartCard(string wepType, string partType)
    {
        MetaCard[] baseWeaponCards = ProfileManager.Instance.WeaponBaseCards();
        if (wepType != CraftWeaponTypes.None.ToString())
        {
            string baseFriendlyID = wepType + "Base";
            foreach (MetaCard w in baseWeaponCards)
            {
                string currFriendlyID = CardDefinitionManager.Instance.ExternalIDTypeToFriendlyID(w.externalID, typeof(WeaponBaseCardDefinition));
                if ((currFriendlyID == baseFriendlyID) && (w.Data != null))
                {
                    foreach (string s in w.Data)
                    {
                        MetaCard currPartCard = ProfileManager.Instance.FindCard(new MetaID(s));
                        WeaponCraftPartCardDefinition partCardDef = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType(currPartCard.externalID, typeof(WeaponCraftPartCardDefinition)) as WeaponCraftPartCardDefinition;
                        if (partCardDef.partType == partType)
                        {
                            return partCardDef;
                        }
                    }
                    break;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// A tutorial focus ID of 0 means no tutorial weapon. It returns true only when the part
    /// equipped for the target's weapon type and part type has the same external ID.
    /// </summary>
    public bool AlreadyEquippedTutorialWeapon()
    {
        var focusOnWeaponID = UITutorialArrowHelpers.GetFocusOn_Weapons();

        if (focusOnWeaponID != 0)
        {
            WeaponCraftPartCardDefinition equippedPart = null;
            var targetMetaCard = ProfileManager.Instance.FindCard(focusOnWeaponID);
            var targetWeapCardDef = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType(focusOnWeaponID, typeof(WeaponCraftPartCardDefinition)) as WeaponCraftPartCardDefinition;
            if (targetWeapCardDef != null)
            {
                equippedPart = GetEquippedWeaponPartCard(targetWeapCardDef.type, targetWeapCardDef.partType);
            }
            if ((equippedPart != null) && (equippedPart.externalID == focusOnWeaponID))
            {
                return true; // already equipped
            }
        }
        return false;
    }

    /// <summary>
    /// Removes every "Common" and every occurrence of type. Example: "CommonRifleBarrel" with type
    /// "Rifle" gives "Barrel".
    /// </summary>
    private string StripTypeAndRarity(string type, string strip)
    {
        string curr = strip.Replace(WeaponRarity.Common.ToString(), string.Empty);
        return curr.Replace(type, string.Empty);
    }

    // the parts list for this weapon and part type
    private IList<CraftingPart> EnumerateCraftingParts(string weaponType, string partType)
    {
        // Each CraftingPart constructor looks up its card definition and assets. Parts whose
        // prefab does not exist are dropped.
        IList<string> weaponPartFriendlyIDs = MetaWeaponManager.Instance.EnumerateWeaponPartFriendlyIDs(weaponType, partType);
        List<CraftingPart> localCraftingParts = new List<CraftingPart>();
        foreach (string friendlyID in weaponPartFriendlyIDs)
        {
            var newPart = new CraftingPart(friendlyID);
            if (newPart.AssetExists())
            {
                localCraftingParts.Add(newPart);
            }
        }
        return localCraftingParts;
    }

    /// <summary>
    /// For each weapon type except None, it finds the base card, either the one passed in or the
    /// profile card named type plus "Base" (last match wins). For each part type it builds the
    /// candidate list and selects the part recorded in the base card's Data. A type with no
    /// recorded part falls back to its first candidate or an empty string. So both maps of every
    /// weapon have an entry for every part type.
    /// </summary>
    private Dictionary<string, CraftingWeapon> BuildCraftingMaps(MetaCard externalBaseCard = null, List<MetaCard> profileCardList = null)
    {
        Dictionary<string, CraftingWeapon> localCraftingMap = new Dictionary<string, CraftingWeapon>();
        IList<string> enumNames = EnumHelper.EnumNames(typeof(CraftWeaponTypes));
        IList<string> partEnumNames = EnumHelper.EnumNames(typeof(CraftWeaponPartTypes));
        bool useExternal = (externalBaseCard != null);
       
        foreach (string wepTypeName in enumNames)
        {
            if (wepTypeName != CraftWeaponTypes.None.ToString())
            {
                CraftingWeapon currWeap = new CraftingWeapon();
                string baseFriendlyID = wepTypeName + "Base";
                List<MetaID> partsList = new List<MetaID>();
                // A base card passed in is used for every weapon type. Only parts whose weapon
                // type matches are selected, so the other types fall back.
                MetaCard currentBaseCard = externalBaseCard; // this should be set external or not
                if (currentBaseCard == null)
                {
                    MetaCard[] baseWeaponCards = ProfileManager.Instance.WeaponBaseCards();
                    foreach (MetaCard w in baseWeaponCards)
                    {
                        string currFriendlyID = CardDefinitionManager.Instance.ExternalIDToFriendlyID(w.externalID);
                        if ((currFriendlyID == baseFriendlyID))
                        {
                            currentBaseCard = w;
                        }
                    }
                }

                foreach (string s in partEnumNames)
                {
                    currWeap.partTypeToCraftingPartsMap[s] = EnumerateCraftingParts(wepTypeName, s);

                    if ((currentBaseCard != null) && (currentBaseCard.Data != null))
                    {
                        foreach (string dataPartID in currentBaseCard.Data)
                        {
                            MetaID dataID = (new MetaID(dataPartID));
                            MetaCard currPartCard = null;
                            if (profileCardList != null)
                            {
                                foreach (MetaCard pc in profileCardList)
                                {
                                    // The whole card list is scanned for each Data entry, and the
                                    // last matching card wins.
                                    if (pc.InternalID == (new MetaID(dataPartID)))
                                    {
                                        currPartCard  = pc;
                                    }
                                }
                            }
                            else
                            {
                                currPartCard = ProfileManager.Instance.FindCard(new MetaID(dataPartID));
                            }
                            if (currPartCard != null)
                            {
                                WeaponCraftPartCardDefinition partCardDef = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType(currPartCard.externalID, typeof(WeaponCraftPartCardDefinition)) as WeaponCraftPartCardDefinition;
                                // The part must match both the current part type and the current
                                // weapon type to become the selection.
                                if ((partCardDef.partType == s) && (partCardDef.type == wepTypeName))
                                {
                                    currWeap.partTypeToCurrentPartMap[s] = partCardDef.friendlyID;
                                }
                            }
                        }
                    }
                    // we have a problem - no equipped type for this part, set it to something
                    if (!currWeap.partTypeToCurrentPartMap.ContainsKey(s))
                    {
                        if ((currWeap.partTypeToCraftingPartsMap[s] != null) && (currWeap.partTypeToCraftingPartsMap[s].Count > 0))
                        {
                            currWeap.partTypeToCurrentPartMap[s] = currWeap.partTypeToCraftingPartsMap[s][0].FriendlyID();
                        }
                        else
                        {
                            currWeap.partTypeToCurrentPartMap[s] = string.Empty;
                        }
                        // we should update the profile we have no recollection of this part being owned
                        if ((currentBaseCard != null) && (!useExternal)) // we control the profile here
                        {
                            int externalID = CardDefinitionManager.Instance.FriendlyIDToExternalID(currWeap.partTypeToCurrentPartMap[s]);
                            MetaCard addCard = ProfileManager.Instance.FindCard(externalID);
                            if (addCard != null)
                            {
                                // The callback ignores the error flag, so a failed request leaves
                                // the fallback selection in place.
                                currWeap.CommitToProfile(currentBaseCard.InternalID, externalID, (error) =>
                                    {
                                        return true;
                                    }
                                );
                            }
                        }
                    }
                }

                localCraftingMap[wepTypeName] = currWeap;
            }
        }
        return localCraftingMap;
    }

    /// <summary>
    /// The name depends only on partType. Example: "Body" gives the fixed folder and prefix
    /// followed by "Body.prefab".
    /// </summary>
    public string CraftPartTransitionAssetName(string weaponType, string partType)
    {
        string localBlurName = "Assets/Weapons_Heist/Prefabs/Transitions_AR/PF_WEP_TRANS_AR_";
        return localBlurName + partType + ".prefab";
    }

    #region Static API
    /// <summary>
    /// Caches the search result. On failure the external ID is set back to -1, but
    /// bestPartWeaponType keeps any earlier value.
    /// </summary>
    public static bool GetAffordablePart()
    {
        string weaponType;
        WeaponManager.Instance.bestPartExternalID = WeaponManager.GetCraftingEditor().FindAffordablePart(out weaponType);
        if (WeaponManager.Instance.bestPartExternalID >= 0)
        {
            WeaponManager.Instance.bestPartWeaponType = weaponType;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the localized text under "WEAP_Name_" plus the cached weapon type, or an empty
    /// string when nothing is cached.
    /// </summary>
    public static string GetBestGunType()
    {
        if (WeaponManager.Instance.bestPartExternalID >= 0)
        {
            return TextManager.Msg("WEAP_Name_" + WeaponManager.Instance.bestPartWeaponType);
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the localized "WEPPART_" text of the cached part. It returns empty when nothing is
    /// cached or the ID is not a craft part definition.
    /// </summary>
    public static string GetBestPartType()
    {
        if (WeaponManager.Instance.bestPartExternalID >= 0)
        {
            var weapPartDef = CardDefinitionManager.Instance.CardDefinitionFromExternalID(WeaponManager.Instance.bestPartExternalID) as WeaponCraftPartCardDefinition;
            if (weapPartDef != null)
            {
                return TextManager.Msg("WEPPART_" + weapPartDef.friendlyID);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Restores the same values the fields start with, so the getters return empty strings again.
    /// </summary>
    public static void ClearBestWeaponPart()
    {
        WeaponManager.Instance.bestPartExternalID = -1;
        WeaponManager.Instance.bestPartWeaponType = string.Empty;
    }
    #endregion
}
