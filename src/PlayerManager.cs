/*
 * Keeps one CraftCharacter per context and body type and builds, shows, loads and releases the
 * Unity objects for them. CreateCharacterContexts must run first, because every lookup indexes
 * craftCharacterContexts by the context's enum name and throws KeyNotFoundException for a missing
 * entry. The usual path resolves a character through CraftingCharacter, loads its parts,
 * instantiates a rig prefab, and then starts a coroutine that builds the equipped part objects,
 * remaps them onto the rig and parents them under a root. A second map tracks UIPlayer objects per
 * context and body type, which CreateUIPlayers fills and ReleaseUIPlayers destroys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerManager : MonoSingletonAuto<PlayerManager>
{
  /// <summary>
  /// Cleared and refilled as "key : value" pairs from equippedParts at the end of each props
  /// coroutine; it is shared by all contexts, so the last run to finish decides its contents.
  /// </summary>
  public List<string> debugShowEquippedParts = new List<string>();

  /// <summary>
  /// The outer key is a CraftCharacterContext name and the inner key is a body type. Both levels
  /// are built by CreateCharacterContexts.
  /// </summary>
  private Dictionary<string, Dictionary<string, CharacterManager.CraftCharacter>> craftCharacterContexts = new Dictionary<string, Dictionary<string, CharacterManager.CraftCharacter>>();
  /// <summary>
  /// Same keying as craftCharacterContexts. The values are the UIPlayer objects made by
  /// CreateUIPlayer.
  /// </summary>
  private Dictionary<string, Dictionary<string, GameObject>> uiPlayerRootMap = new Dictionary<string, Dictionary<string, GameObject>>();

  /// <summary>
  /// NumTypes comes after the five part kinds, so its value, 5, is their count.
  /// </summary>
  public enum ItemType
  {
    Base,
    Head,
    Torso,
    Accessory,
    Legs,
    
    NumTypes
  }

  public void Awake()
  {
  }

  /// <summary>
  /// Each context name gets a fresh inner dictionary with one CraftCharacter per available body
  /// type, all seeded from the same profile cards. After that, the Player context is refreshed from
  /// the profile again.
  /// </summary>
  public void CreateCharacterContexts()
  {
    MetaCard[] profileCharacterCards = MonoSingletonAuto<ProfileManager>.Instance.CharacterCards();

    foreach (string contextName in EnumHelper.EnumNames(typeof(CraftCharacterContext)))
    {
      // The index that matches the name of the context is assumed to be where the enum CraftCharacterContext maps to.
      craftCharacterContexts[contextName] = new Dictionary<string, CharacterManager.CraftCharacter>();

      foreach (string bodyType in MonoSingletonAuto<CharacterManager>.Instance.AvailableCharacterTypes)
      {
        craftCharacterContexts[contextName][bodyType] = new CharacterManager.CraftCharacter(bodyType, profileCharacterCards);
      }
    }

    UpdateAllCraftPlayersFromProfile();
  }

  /// <summary>
  /// Returns before the parts exist, because the props are built by a coroutine. A root named "P1"
  /// with an instance named "Rig(Clone)" is renamed to "P1 : Rig". Parts go under plyRoot when it
  /// is given, otherwise under the rig instance.
  /// </summary>
  public GameObject CreateCraftCharacterObject(CraftCharacterContext ctx, GameObject plyRoot, GameObject usePrefab, string typeKey, bool show)
  {
    GameObject go = GameObject.Instantiate(usePrefab);

    if (plyRoot != null)
    {
      plyRoot.name = plyRoot.name + " : " + go.name.Replace("(Clone)", string.Empty);
      plyRoot.transform.position = Vector3.zero;
      plyRoot.transform.rotation = Quaternion.identity;
    }
    go.AddComponent<IKProxy>();

    Renderer[] rends = go.GetComponentsInChildren<Renderer>();
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);
    // The prefab needs at least one Renderer, or rends[0] throws. rigMesh must be set before the
    // props coroutine starts, because that coroutine remaps every prop onto it.
    craftCharacterContexts[contextName][typeKey].rigMesh = rends[0].gameObject;

    foreach (Renderer rend in rends)
    {
      rend.enabled = false;
    }

    if (plyRoot != null)
    {
      // Setting Transform.parent keeps the world pose, so the local reset below is what snaps the
      // rig to the root's origin.
      go.transform.parent = plyRoot.transform;
    }
    go.transform.localPosition = Vector3.zero;
    go.transform.localRotation = Quaternion.identity;

    if (plyRoot != null)
    {
      CreateCraftCharacterProps(ctx, plyRoot, typeKey, show, false);
    }
    else
    {
      CreateCraftCharacterProps(ctx, go, typeKey, show, false);
    }

    return go;
  }

  /// <summary>
  /// With no root, the rig stays unparented and the parts are put under the rig itself. Unlike the
  /// other overload, this one passes showOutline through.
  /// </summary>
  public GameObject CreateCraftCharacterObject(CraftCharacterContext ctx, GameObject usePrefab, string typeKey, bool show, bool showOutline)
  {
    GameObject go = GameObject.Instantiate(usePrefab);

    go.AddComponent<IKProxy>();

    Renderer[] rends = go.GetComponentsInChildren<Renderer>();
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);
    craftCharacterContexts[contextName][typeKey].rigMesh = rends[0].gameObject;

    foreach (Renderer rend in rends)
    {
      rend.enabled = false;
    }

    go.transform.localPosition = Vector3.zero;
    go.transform.localRotation = Quaternion.identity;
    CreateCraftCharacterProps(ctx, go, typeKey, show, showOutline);

    return go;
  }

  /// <summary>
  /// Returns at once; the work runs as a coroutine on this MonoBehaviour, and del is called only
  /// after it finishes.
  /// </summary>
  public void LoadAndCreateCraftCharacterProps(CraftCharacterContext ctx, GameObject plyRoot, string typeKey, bool show, Func<bool> del)
  {
    StartCoroutine(LoadAndCreateCraftCharacterProps_Async(ctx, plyRoot, typeKey, show, del));
  }

  public void CreateCraftCharacterProps(CraftCharacterContext ctx, GameObject plyRoot, string typeKey, bool show, bool showOutline)
  {
    StartCoroutine(CreateCraftCharacterProps_Async(ctx, plyRoot, typeKey, show, showOutline));
  }

  /// <summary>
  /// Parts are loaded before they are created. There is one end-of-frame wait before creation and
  /// five after it, then the callback runs; its bool result is ignored.
  /// </summary>
  private IEnumerator LoadAndCreateCraftCharacterProps_Async(CraftCharacterContext ctx, GameObject plyRoot, string typeKey, bool show, Func<bool> del)
  {
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);
    CharacterManager.CraftCharacter editCharacter = craftCharacterContexts[contextName][typeKey];

    yield return StartCoroutine(editCharacter.LoadParts_Async());

    yield return Core.WaitForEndOfFrame;
    yield return StartCoroutine(CreateCraftCharacterProps_Async(ctx, plyRoot, typeKey, show, false));

    for (int i = 0; i < 5; i++)
    {
      yield return Core.WaitForEndOfFrame;
    }

    if (del != null)
    {
      del();
    }
  }

  /// <summary>
  /// Each equipped part object is moved to layer 8, remapped onto the character's rigMesh, shown or
  /// hidden, optionally outlined, and then put at the root's origin.
  /// </summary>
  private IEnumerator CreateCraftCharacterProps_Async(CraftCharacterContext ctx, GameObject plyRoot, string typeKey, bool show, bool showOutline)
  {
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);
    CharacterManager.CraftCharacter editCharacter = craftCharacterContexts[contextName][typeKey];

    yield return StartCoroutine(editCharacter.CreateParts_Async());

    var equippedGO = editCharacter.equippedGO.Values.ToArray();

    foreach (GameObject go in editCharacter.equippedGO.Values)
    {
      Helper.SetLayer(go, 8, true);

      RemapPropToRig[] remaps = go.GetComponentsInChildren<RemapPropToRig>();
      foreach (RemapPropToRig ptr in remaps)
      {
        // Unity's bool conversion skips components that have been destroyed.
        if (ptr)
        {
          ptr.targetRigMesh = editCharacter.rigMesh;
          ptr.DoRemap();
        }
      }

      foreach (Renderer rend in go.GetComponentsInChildren<Renderer>())
      {
        rend.enabled = show;
        rend.useLightProbes = false;

        // The outline switch only adds keywords, so passing false leaves existing keywords as they
        // are.
        if (showOutline)
        {
          // Renderer.materials gives per-renderer material instances, so these keyword changes do
          // not touch the shared materials.
          foreach (Material mat in rend.materials)
          {
            List<string> keywords = new List<string>(mat.shaderKeywords);
            // Remove drops only the first match, and Add does not check for an existing entry, so
            // running this twice gives a duplicate OUTLINE_ON.
            keywords.Remove("OUTLINE_OFF");
            keywords.Add("OUTLINE_ON");
            mat.shaderKeywords = keywords.ToArray();
          }
        }
      }

      // For example, "Hat" becomes "Z - Hat". Processing the same object again adds the prefix
      // again.
      go.gameObject.name = "Z - " + go.gameObject.name;
      go.transform.parent = plyRoot.transform;
      go.transform.localPosition = Vector3.zero;
      go.transform.localRotation = Quaternion.identity;
    }

    debugShowEquippedParts.Clear();
    foreach (KeyValuePair<string, int> kvp in editCharacter.equippedParts)
    {
      debugShowEquippedParts.Add(kvp.Key + " : " + kvp.Value);
    }
  }

  public void ShowPlayer(string bodyKey, bool state)
  {
    ShowCraftCharacter(CraftCharacterContext.Player, bodyKey, state);
  }

  /// <summary>
  /// Goes through CraftingCharacter, so an unknown bodyKey acts on the first available body type.
  /// </summary>
  public void ShowCraftCharacter(CraftCharacterContext ctx, string bodyKey, bool state)
  {
    CraftingCharacter(ctx, bodyKey).Show(state);
  }

  /// <summary>
  /// Only the Player context is hidden; other contexts keep their visibility.
  /// </summary>
  public void HideAllCraftPlayers()
  {
    CraftCharacterContext ctx = CraftCharacterContext.Player;
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);

    foreach (CharacterManager.CraftCharacter craftPlayer in craftCharacterContexts[contextName].Values)
    {
      craftPlayer.Show(false);
    }
  }

  /// <summary>
  /// The body card from the profile picks the body type, and the character is updated from that
  /// single card. If the definition is not a CharacterCardDefinition, the as-cast yields null and
  /// reading bodyType throws.
  /// </summary>
  public IEnumerator LoadPlayer_Async(CraftCharacterContext ctx = CraftCharacterContext.Player)
  {
    MetaCard playerCard = MonoSingletonAuto<ProfileManager>.Instance.FindCard(MonoSingletonAuto<ProfileManager>.Instance.GetBody());
    CharacterCardDefinition playerCardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(playerCard.externalID) as CharacterCardDefinition;

    string editingCraftCharacter = playerCardDef.bodyType;
    CharacterManager.CraftCharacter craftPlayer = CraftingCharacter(ctx, editingCraftCharacter);

    craftPlayer.UpdateFromCards(new MetaCard[] { playerCard });

    yield return StartCoroutine(craftPlayer.LoadAndCreateParts_Async());
  }

  // We only want to load base tutorial parts.
  public IEnumerator LoadTutorialPlayer_Async(CraftCharacterContext ctx = CraftCharacterContext.Player)
  {
    // The first entry serves both as the body type key and as a part name. If it is not a valid
    // body type, CraftingCharacter falls back to the first available type. An empty array throws
    // at index 0.
    string[] parts = MetaConstsManager.metaConsts.tutorialBodyParts;
    string body = parts[0];

    var partIDs = new List<int>();
    foreach (string part in parts)
    {
      var def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID<CharacterPartCardDefinition>(part);
      // Names without a CharacterPartCardDefinition are skipped silently.
      if(def != null)
      {
        partIDs.Add(def.externalID);
      }
    }

    string editingCraftCharacter = body;
    CharacterManager.CraftCharacter craftPlayer = CraftingCharacter(ctx, editingCraftCharacter);

    craftPlayer.UpdateFromParts(partIDs.ToArray());

    yield return StartCoroutine(craftPlayer.LoadAndCreateParts_Async());
  }

  /// <summary>
  /// Always targets the Opponent context and uses the supplied part IDs in place of any card data.
  /// </summary>
  public IEnumerator LoadOpponent_Async(string bodyType, int[] partExternalIDs)
  {
    CraftCharacterContext ctx = CraftCharacterContext.Opponent;

    string editingCraftCharacter = bodyType;
    CharacterManager.CraftCharacter craftPlayer = CraftingCharacter(ctx, editingCraftCharacter);

    craftPlayer.UpdateFromParts(partExternalIDs);

    yield return StartCoroutine(craftPlayer.LoadAndCreateParts_Async());
  }

  /// <summary>
  /// Base assets load one body type at a time, each finishing before the next starts.
  /// </summary>
  public IEnumerator LoadCraftCharacterBase_Async(CraftCharacterContext ctx)
  {
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);

    foreach (CharacterManager.CraftCharacter craftPlayer in craftCharacterContexts[contextName].Values)
    {
      yield return StartCoroutine(craftPlayer.LoadBaseAsync());
    }
  }

  /// <summary>
  /// The context is keyed by its enum name, and an unknown typeKey is replaced by the first
  /// available type before lookup.
  /// </summary>
  public CharacterManager.CraftCharacter CraftingCharacter(CraftCharacterContext ctx, string typeKey)
  {
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);

    typeKey = ValidateBodyType(typeKey);
    
    // The index that matches the name of the context is assumed to be where the enum CraftCharacterContext maps to.
    return craftCharacterContexts[contextName][typeKey];
  }

  /// <summary>
  /// With available types ["A","B"], "C" returns "A". An empty list throws on index 0.
  /// </summary>
  public string ValidateBodyType(string bodyType)
  {
    if(!MonoSingletonAuto<CharacterManager>.Instance.AvailableCharacterTypes.Contains(bodyType))
    {
      return MonoSingletonAuto<CharacterManager>.Instance.AvailableCharacterTypes[0];
    }

    return bodyType;
  }

  /// <summary>
  /// Cycles forward through the profile's types rather than AvailableCharacterTypes. With [A,B,C]:
  /// "B" gives C and "C" wraps to A. An unknown name is treated as the last entry, so it also gives
  /// A.
  /// </summary>
  public string NextCraftCharacter(string editingCraftCharacter)
  {
    string[] types = MonoSingletonAuto<CharacterManager>.Instance.AvailableCharacterTypesFromProfile;

    int index = Array.FindIndex(types, 0, (x => { return x == editingCraftCharacter; }));

    if(index == -1)
      index = types.Length - 1;

    index = index == types.Length - 1 ? 0 : index + 1;

    return types[index];
  }

  /// <summary>
  /// Cycles backward. With [A,B,C]: "A" wraps to C and "C" gives B. An unknown name is treated as
  /// index 0, so it gives C.
  /// </summary>
  public string PreviousCraftCharacter(string editingCraftCharacter)
  {
    string[] types = MonoSingletonAuto<CharacterManager>.Instance.AvailableCharacterTypesFromProfile;

    int index = Array.FindIndex(types, 0, (x => { return x == editingCraftCharacter; }));

    if (index == -1)
      index = 0;

    index = index == 0 ? types.Length - 1 : index - 1;

    return types[index];
  }

  /// <summary>
  /// Releases the four listed contexts for every available body type, through the singleton
  /// instance.
  /// </summary>
  public void ReleaseAllCraftCharacters()
  {
    foreach (string type in MonoSingletonAuto<CharacterManager>.Instance.AvailableCharacterTypes)
    {
      PlayerManager.Instance.ReleaseCraftCharacter(CraftCharacterContext.Player, type);
      PlayerManager.Instance.ReleaseCraftCharacter(CraftCharacterContext.Profile, type);
      PlayerManager.Instance.ReleaseCraftCharacter(CraftCharacterContext.ProfileExternal, type);
      PlayerManager.Instance.ReleaseCraftCharacter(CraftCharacterContext.Opponent, type);
    } 
  }

  public void ReleaseCraftCharacter(CraftCharacterContext ctx, string bodyKey)
  {
    CraftingCharacter(ctx, bodyKey).Release();
  }

  /// <summary>
  /// Only the Player context is updated, and every body type receives the full set of profile
  /// character cards.
  /// </summary>
  public void UpdateAllCraftPlayersFromProfile()
  {
    CraftCharacterContext ctx = CraftCharacterContext.Player;
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);

    MetaCard[] profileCharacterCards = MonoSingletonAuto<ProfileManager>.Instance.CharacterCards();

    foreach (CharacterManager.CraftCharacter craftPlayer in craftCharacterContexts[contextName].Values)
    {
      craftPlayer.UpdateFromCards(profileCharacterCards);
    }
  }

  public GameObject PlayerPrefab(string bodyKey)
  {
    return CraftCharacterPrefab(CraftCharacterContext.Player, bodyKey);
  }

  /// <summary>
  /// Returns null when the base asset is not a GameObject.
  /// </summary>
  public GameObject CraftCharacterPrefab(CraftCharacterContext ctx, string bodyKey)
  {
    CharacterManager.CraftCharacter craftPlayer = CraftingCharacter(ctx, bodyKey);
    return craftPlayer.baseAsset.Asset as GameObject;
  }

  /// <summary>
  /// Creates one UI player per body type present in the context, under the same key. Calling this
  /// again overwrites the stored references.
  /// </summary>
  public void CreateUIPlayers(CraftCharacterContext ctx, GameObject prefab, GameObject root)
  {
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);

    if (!uiPlayerRootMap.ContainsKey(contextName))
    {
      uiPlayerRootMap[contextName] = new Dictionary<string, GameObject>();
    }

    foreach (var kvp in craftCharacterContexts[contextName])
    {
      uiPlayerRootMap[contextName][kvp.Key] = CreateUIPlayer(ctx, kvp.Key, prefab, root);
    }
  }

  public void ReleaseUIPlayers()
  {
    ReleaseUIPlayers(CraftCharacterContext.Player);
    ReleaseUIPlayers(CraftCharacterContext.Profile);
    ReleaseUIPlayers(CraftCharacterContext.ProfileExternal);
  }

  /// <summary>
  /// Destroys the stored objects whose keys are also body types of the context, then empties that
  /// context's map.
  /// </summary>
  public void ReleaseUIPlayers(CraftCharacterContext ctx)
  {
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);

    if (uiPlayerRootMap.ContainsKey(contextName))
    {
      foreach (var kvp in craftCharacterContexts[contextName])
      {
        if (uiPlayerRootMap[contextName].ContainsKey(kvp.Key))
        {
          GameObject go = uiPlayerRootMap[contextName][kvp.Key];
          uiPlayerRootMap[contextName][kvp.Key] = null;
          GameObject.Destroy(go);
        }
      }

      uiPlayerRootMap[contextName].Clear();
    }
  }

  /// <summary>
  /// Returns null before CreateUIPlayers runs for the context or after ReleaseUIPlayers. The body
  /// type is validated first, so an unknown type looks up the first available type.
  /// </summary>
  public GameObject UIPlayerRoot(CraftCharacterContext ctx, string bodyType)
  {
    string contextName = EnumHelper.EnumName(typeof(CraftCharacterContext), (int)ctx);

    bodyType = ValidateBodyType(bodyType);
    if (uiPlayerRootMap.ContainsKey(contextName) && uiPlayerRootMap[contextName] != null && uiPlayerRootMap[contextName].ContainsKey(bodyType))
    {
      return uiPlayerRootMap[contextName][bodyType];
    }

    return null;
  }

  /// <summary>
  /// The prefab must carry a UIPlayer, or comp is null and the next lines throw. Because the parent
  /// is set after localPosition, the object keeps the world origin instead of snapping to root.
  /// </summary>
  private GameObject CreateUIPlayer(CraftCharacterContext ctx, string bodyType, GameObject prefab, GameObject root)
  {
    GameObject go = GameObject.Instantiate(prefab);
    go.SetActive(true);



    go.transform.localPosition = Vector3.zero;
    UIPlayer comp = go.GetComponent<UIPlayer>();

    go.name = bodyType;
    comp.bodyTypeKey = bodyType;
    comp.gameObject.transform.parent = root.transform;
    // The card item and weapon override are cleared before AttachRig, and the player starts
    // hidden.
    comp.CharacterCardItem = null;
    comp.OverrideWeaponID = -1;
    comp.AttachRig(ctx, bodyType);

    comp.Show(false);

    return go;
  }
}
