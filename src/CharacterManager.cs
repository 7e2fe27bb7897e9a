/*
 * Reads character and clothing-part card definitions from two server JSON files and registers them
 * with the card definition manager. From the part file it builds per-body-type lookups: which body
 * types may wear which other types' parts, and which part IDs exist and have a valid prefab for
 * each body type and slot. After data is in, ValidateCards_Async fixes the player's profile by
 * filling incomplete saved outfits from the starting-card list and resetting a chosen body that is
 * missing or no longer offered. CraftCharacter is an editable outfit for one body type. It takes
 * its choices from the validated lookup, overlays a saved outfit, cycles selections, and loads,
 * instantiates, shows and releases part assets through coroutines started on this manager.
 */
using Fabric;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Reached through Instance. The nested CraftCharacter calls back into its private lookups, so
/// LoadData's part-card callback must have finished before any CraftCharacter is built.
/// </summary>
public sealed class CharacterManager : MonoSingletonAuto<CharacterManager>
{
	public float debugAng;
	public float debugNrm;

	/// <summary>
	/// Null until the CharacterPartCards.JSON callback parses it. EnumerateParts reads it to fill
	/// both per-body maps.
	/// </summary>
	private List<CharacterPartCardDefinition>			characterPartCardDefs;
	private List<CharacterCardDefinition>	    		characterCardDefs;
	/// <summary>
	/// Maps body type to part type to asset path, filled lazily by DefaultPartAsset. It is created
	/// only in the part-card callback, so DefaultPartAsset needs that callback to have run.
	/// </summary>
	private Dictionary<string, Dictionary<string,string>>			characterDefaultAssets;

 
	/// <summary>
	/// Maps body type to body part name to the external IDs of every part card whose bodyType
	/// matches exactly, in definition-file order.
	/// </summary>
	private Dictionary<string, Dictionary<string, List<int>>>			characterTypeToCompatiblePartsMap = new Dictionary<string, Dictionary<string, List<int>>>();
	/// <summary>
	/// Same shape as the map above, but it keeps only parts whose prefab path validates.
	/// CraftCharacter draws its choices from this one.
	/// </summary>
	private Dictionary<string, Dictionary<string, List<int>>>			characterTypeToValidatedCompatiblePartsMap = new Dictionary<string, Dictionary<string, List<int>>>();

	/// <summary>
	/// Maps each body type to the body types whose parts it may wear: itself, "Any", and any extra
	/// types from baseBodyTypeMaps. Only IsCompatiblePart reads it; the per-body part maps match
	/// bodyType exactly and ignore it.
	/// </summary>
	private Dictionary<string, List<string>> compatibilityMap = new Dictionary<string, List<string>>();

	
	/// <summary>
	/// Sends two independent requests. Each callback parses its JSON, registers the definitions and
	/// returns true, or returns false if any step throws. Nothing here fixes which callback runs
	/// first.
	/// </summary>
	public void LoadData()
	{
		ServerDataManager.Instance.RequestDataFile("CharacterPartCards.JSON", delegate(string data) {
			try {
				characterPartCardDefs = ZalleLix.ToObject<List<CharacterPartCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
				CardDefinitionManager.Instance.RegisterCardDefinitions(characterPartCardDefs.Cast<CardDefinition>(), typeof(CharacterPartCardDefinition), typeof(CharacterPartCard), null);
				BuildCompatibilityMap();
				EnumerateCharacters();
				// A fresh empty dictionary makes DefaultPartAsset rebuild its cache from
				// DefaultCharacterAssets on its next call. An exception before this line leaves
				// the previous value in place.
				characterDefaultAssets = new Dictionary<string, Dictionary<string, string>>();
			} catch(Exception) {
				return false;
			}
			return true;
		});
		
		ServerDataManager.Instance.RequestDataFile("CharacterCards.JSON", delegate(string data) {
			try {
				characterCardDefs = ZalleLix.ToObject<List<CharacterCardDefinition>>(data, ZalleLix.JsonLib.FastJson);
				CardDefinitionManager.Instance.RegisterCardDefinitions(characterCardDefs.Cast<CardDefinition>(), typeof(CharacterCardDefinition), typeof(CharacterCard), null);
			} catch (Exception) {
				return false;
			}
			return true;
		});
	}

	
	/// <summary>
	/// Returns the fixed text "NoName" for every ID; the card overload below does the same.
	/// </summary>
	public static string Name(int externalID)
	{
		return "NoName";
	}
	

	public static string Name(CharacterCard card)
	{
		return "NoName";
	}

	/// <summary>
	/// Gives every body type fresh dictionaries in both maps before filling them, so a reload of
	/// the part file replaces earlier results instead of appending to them.
	/// </summary>
	private void EnumerateCharacters() {
		foreach (string body in MetaConstsManager.metaConsts.allBodyTypes) {
			characterTypeToCompatiblePartsMap[body] = new Dictionary<string, List<int>>();
			characterTypeToValidatedCompatiblePartsMap[body] = new Dictionary<string, List<int>>();
			EnumerateParts(body, characterTypeToCompatiblePartsMap[body], 
				characterTypeToValidatedCompatiblePartsMap[body] );
		}
	}

	/// <summary>
	/// Seeds the four slots with empty lists so every slot key exists even when no part matches,
	/// then walks all part definitions once. For example, a definition of this body type with
	/// bodyPart "Torso" goes into map["Torso"], and also into validated["Torso"] when
	/// ValidatedPrefabPath(false) is non-empty. A bodyPart outside these four names throws on the
	/// indexer, which the LoadData callback turns into a false return.
	/// </summary>
	private void EnumerateParts(string bodyType, Dictionary<string, List<int>> map, 
		Dictionary<string, List<int>> validated) {
		string head = BodyPartType.Head.ToString();
		string torso = BodyPartType.Torso.ToString();
		string legs = BodyPartType.Legs.ToString();
		string accessory = BodyPartType.Accessory.ToString();
		map[head] = new List<int>(); map[torso] = new List<int>();
		map[legs] = new List<int>(); map[accessory] = new List<int>();
		validated[head] = new List<int>(); validated[torso] = new List<int>();
		validated[legs] = new List<int>(); validated[accessory] = new List<int>();
		foreach (CharacterPartCardDefinition def in characterPartCardDefs) {
			if (def.bodyType == bodyType) {
				map [def.bodyPart].Add (def.externalID);
				if (def.ValidatedPrefabPath (false) != string.Empty) {
					validated [def.bodyPart].Add (def.externalID);
				}
			}
		}
	}

	/// <summary>
	/// Each baseBodyTypeMaps entry has the form "from:to" and lets body type "from" wear parts of
	/// type "to". For example, "X:Y" turns X's list [X, Any] into [X, Any, Y]. Entries that do not
	/// split into exactly two pieces are logged and skipped. The left side must already be a body
	/// type from allBodyTypes, or the indexer throws.
	/// </summary>
	private void BuildCompatibilityMap()
	{
		foreach (string body in MetaConstsManager.metaConsts.allBodyTypes) {
			compatibilityMap[body] = new List<string>();
			compatibilityMap[body].Add(body);
			compatibilityMap[body].Add("Any");
		}

		foreach(string map in MetaConstsManager.metaConsts.baseBodyTypeMaps) {
			var bits = map.Split(':');
			if (bits.Length != 2) {
				Debug.LogError("Invalid compatibility map - " + map);
				continue;
			}
			compatibilityMap[bits[0]].Add(bits[1]);
		}
	}

	/// <summary>
	/// Returns the stored list itself, not a copy. An unknown body or slot name throws.
	/// </summary>
	private List<int> CompatibleParts(string bodyType, string partType) {
		List<int> result = characterTypeToValidatedCompatiblePartsMap[bodyType][partType];
		// CraftCharacter copies this list before sorting its availableParts, so the shared list
		// keeps its order.
		return result;
	}

	/// <summary>
	/// True when the part's bodyType is the given body, "Any", or a mapped base type. Throws if
	/// bodyType was never listed in allBodyTypes.
	/// </summary>
	public bool IsCompatiblePart(string bodyType, CharacterPartCardDefinition def) {
		return compatibilityMap[bodyType].Contains(def.bodyType);
	}

	//only returns master character asset
	private string BaseCharacterAsset(string bodyType) {
		// Matched by case-sensitive substring. A body type containing neither word logs an error,
		// pauses the editor through Debug.Break and falls back to the female rig.
		if (bodyType.Contains("Male"))
			return "Assets/Rigs/Players/PLRM/PLRM_Default.prefab";
		if (bodyType.Contains("Female"))
			return "Assets/Rigs/Players/PLRF/PLRF_Default.prefab";

		Debug.LogError ("!!Unsupported character type!!");
		Debug.Break ();
		return "Assets/Rigs/Players/PLRF/PLRF_Default.prefab";
	}

	// returns the string path to the P1 resources associate with the CharacterPart card
	private string CharacterPartPrefabAsset(int externalID)
	{
		// An unknown ID, or an ID belonging to another card type, gives an empty path. Otherwise
		// the path comes from ValidatedPrefabPath(true), whereas the validated map was built with
		// false.
		var def = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType(externalID, typeof(CharacterPartCardDefinition)) as CharacterPartCardDefinition;
		if (def == null)
			return string.Empty;
		return def.ValidatedPrefabPath(true);
	}


	public void RefreshPlayer( string bodyType, Transform rootNode, Func<bool> del )
	{

	}

	/// <summary>
	/// Keeps only IDs that pass ValidatePartAsset, preserving input order and duplicates.
	/// </summary>
	private List<int> ValidatePartAssets(List<int> parts)
	{
		List<int> list = new List<int>();
		foreach (var part in parts) {
			if (ValidatePartAsset(part)) {
				list.Add(part);
			}
		}
		return list;
	}

	/// <summary>
	/// Applies the same test EnumerateParts uses for the validated map, plus a null check for IDs
	/// that are not part cards.
	/// </summary>
	private bool ValidatePartAsset(int part)
	{
		var def = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType(part, typeof(CharacterPartCardDefinition)) as CharacterPartCardDefinition;
		if (def == null)
			return false;
		if (def.ValidatedPrefabPath(false) != string.Empty) {
			return true;
		}
		return false;
	}

	// indexing here is different. it needs to be bodytype:body part
	// this eliminates the cases where somehow we have equip a mismatch between body types
	public string DefaultPartAsset (string bodyType, string partType)
	{
		// The cache is built only while it is empty, from "bodyType:part:path" strings. Entries
		// without exactly three pieces are dropped, including any path that itself contains ':',
		// and a repeated bodyType:part pair keeps the last path. If no entry is valid, the cache
		// stays empty and is parsed again on every call. Example: "A:Head:p" makes ("A","Head")
		// return "p", while ("A","Legs") returns empty.
		if (characterDefaultAssets.Count == 0) {
			foreach (string s in DefaultCharacterAssets) {
				var bits = s.Split (':');
				if (bits.Length == 3) {
					string bT = bits [0];
					string part = bits [1];
					string path = bits [2];
					if (!characterDefaultAssets.ContainsKey (bT)) {
						characterDefaultAssets [bT] = new Dictionary<string, string> ();
					}
					characterDefaultAssets [bT] [part] = path;
				}
			}
		}
		if (!characterDefaultAssets.ContainsKey (bodyType)) {
			return string.Empty;
		}
		if (!characterDefaultAssets [bodyType].ContainsKey (partType)) {
			return string.Empty;
		}
		return characterDefaultAssets [bodyType] [partType];
	}


	/// <summary>
	/// Runs as a coroutine in three stages: build each starting body type's default part list, give
	/// that outfit to owned character cards with incomplete saved data, then make sure the
	/// profile's chosen body is still offered. Each server request is awaited by yielding one frame
	/// at a time until its callback fires. CreateCharacterContexts runs only after all of them.
	/// </summary>
	public IEnumerator ValidateCards_Async()
	{
		List<MetaCard> characterCards = ProfileManagerExtensions.CharacterCards (ProfileManager.Instance).ToList ();
		List<MetaCard> characterPartCards = ProfileManagerExtensions.CharacterPartCards (ProfileManager.Instance).ToList();

		string[] colorMapTypes = new string[]{"Head", "Torso", "Legs"};
		Dictionary<string, List<int>> colorMapCardIDs = new Dictionary<string, List<int>>();

		// characterStartingCards is read as a flat sequence. A character card's friendly ID opens
		// a new group keyed by its body type, and the part cards that follow are added to that
		// group as external IDs. Example: [charA, head1, torso1, charB, legs2] gives A→[head1,
		// torso1] and B→[legs2]. Unknown friendly IDs are skipped, and the list must start with a
		// character card so that parts have a group to join.
		var defaultGameplayCharacters = MetaConstsManager.metaConsts.characterStartingCards;
		string colorMapType = string.Empty;
		List<int> characterPartIDs = null;
		foreach(string defaultCharacter in defaultGameplayCharacters){
			CharacterCardDefinition characterCardDef = CardDefinitionManager.Instance.CardDefinitionFromFriendlyID<CharacterCardDefinition>(defaultCharacter);
			if ( characterCardDef != null){
				colorMapType = characterCardDef.bodyType;
				characterPartIDs = new List<int>();
				colorMapCardIDs[ colorMapType ] = characterPartIDs;
			}else{
				CharacterPartCardDefinition characterPartCardDef = CardDefinitionManager.Instance.CardDefinitionFromFriendlyID<CharacterPartCardDefinition>(defaultCharacter);
				if (characterPartCardDef == null)
					continue;
				characterPartIDs.Add (characterPartCardDef.externalID);
			}
		}
		
		// ok. we now have character colormap information
		List<MetaID> characterDataEquip = new List<MetaID>();
		foreach (var card in characterCards)
		{
			// A card with null Data or fewer than three entries counts as an incomplete outfit. It
			// is re-equipped only with the default parts the player owns, matched by external ID
			// and sent as the owned cards' internal IDs.
			if(card.Data == null || card.Data.Length < 3)
			{
				characterDataEquip.Clear();
				var currentCharacterCardDef = CardDefinitionManager.Instance.CardDefinitionFromExternalID<CharacterCardDefinition>(card.externalID);
				if (colorMapCardIDs.ContainsKey(currentCharacterCardDef.bodyType))
				{
					var availableIDs = colorMapCardIDs[currentCharacterCardDef.bodyType];
					foreach (var id in availableIDs) {
						var index = characterPartCards.FindIndex( x => x.externalID == id);
						if (index != -1)
						{
							characterDataEquip.Add(characterPartCards[index].internalID);
						}
					}
					// Nothing is requested when the player owns none of the defaults. The loop
					// ends on any callback, whatever status it reports.
					if (characterDataEquip.Count > 0) {
						bool finished = false;
						ProfileManager.Instance.RequestUseBodyPart(card.internalID, characterDataEquip.ToArray(), delegate(bool status) {
							finished = true;
						});
						while (finished == false) {
							yield return null;
						}
					}
				}
			}
		}


		// The body counts as invalid when no owned card matches it, or when its definition's
		// bodyType is not in availableCharacterTypes. Either way it is replaced by the card named
		// by defaultPlayerCard. A body card with no character definition is left as it is.
		MetaID body = ProfileManager.Instance.GetBody();
		MetaCard bodyCard = ProfileManager.Instance.FindCard (body);
		bool invalidate = false;
		if (bodyCard != null) {
			CharacterCardDefinition def = CardDefinitionManager.Instance.CardDefinitionFromExternalID<CharacterCardDefinition>(bodyCard.externalID);
			if (def != null && !AvailableCharacterTypes.Contains (def.bodyType)) {
				invalidate = true;
			}
		} else {
			invalidate = true;
		}
		if (invalidate) {
			// The friendly ID is converted to an external ID and then to the owned card, because
			// the profile request takes that card's internal ID.
			int playerGameCard = CardDefinitionManager.Instance.FriendlyIDToExternalID (DefaultPlayerCard);
			var card = ProfileManager.Instance.FindCard (playerGameCard);
			if (card == null) {
				Debug.LogError ("ZOMG cannot find player card!!");
				Debug.Break ();
			} else {
				bool finished = false;
				bool error = false;
				ProfileManager.Instance.RequestUseBody (card.internalID, delegate(bool status) {
					finished = true;
					error = status;
				});
				// Waits for the callback whatever status it reports.
				while (!finished) {
					yield return null;
				}
			}
		}

		// Runs last so the contexts see the repaired outfits and body.
		PlayerManager.Instance.CreateCharacterContexts ();
	}

	/**
	 * Return requested array of character part card ids
	 */
	public int[] CraftCharacterPartIDsFromCharacterCards(MetaCard[] characterCards)
	{
		// Treats every Data entry of every given card as the internal ID of an owned part card and
		// converts it to that part's external ID. Cards with null Data are skipped. Results are
		// concatenated across cards in order, so cards of different bodies give a mixed list that
		// UpdateFromParts later filters by bodyType.
		List<int> result = new List<int> ();
		foreach (MetaCard characterCard in characterCards) {
			if (characterCard.Data == null) {
				continue;
			}
			CharacterCardDefinition characterCardDef = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType (characterCard.externalID, typeof(CharacterCardDefinition)) as CharacterCardDefinition;
			foreach (string data in characterCard.Data) {
				MetaCard card = ProfileManager.Instance.FindCard ((MetaID)data);
				CharacterPartCardDefinition def = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType(card.externalID, typeof(CharacterPartCardDefinition)) as CharacterPartCardDefinition;
				result.Add (def.externalID);
			}
		}
		return result.ToArray ();
	}

	public string[] DefaultCharacterAssets {
		get {
			return MetaConstsManager.metaConsts.defaultCharacterAssets;
		}
	}

	/// <summary>
	/// The body types the game currently offers. ValidateCards_Async uses this list to reject a
	/// saved body.
	/// </summary>
	public string[] AvailableCharacterTypes {
		get {
			return MetaConstsManager.metaConsts.availableCharacterTypes;
		}
	}

	public string DefaultPlayerCard {
		get {
			return MetaConstsManager.metaConsts.defaultPlayerCard;
		}
	}

	/// <summary>
	/// Narrows the offered body types to those for which the profile owns at least one character
	/// card, keeping availableCharacterTypes order. Example: offered [A, B, C] with owned cards of
	/// types C and A gives [A, C].
	/// </summary>
	public string[] AvailableCharacterTypesFromProfile {
		get {
			List<string> availChars = AvailableCharacterTypes.ToList ();
			int[] characterExternalIDs = ProfileManagerExtensions.CharacterCards (ProfileManager.Instance)
				.Select (x => x.externalID).ToArray ();
			List<string> opponents = new List<string> (8);
			List<CharacterCardDefinition> characterDefs = CardDefinitionManager.Instance.CardDefinitionsFromExternalID<CharacterCardDefinition> (characterExternalIDs);
			foreach (string bodyType in availChars) {
				if (characterDefs.FindIndex (x => x.bodyType == bodyType) == -1) {
					opponents.Add (bodyType);
				}
			}

			foreach (string opponent in opponents) {
				availChars.Remove (opponent);
			}
			return availChars.ToArray ();
		}
	}

	/// <summary>
	/// Each slot name from BodyPartType keys five maps: availableParts holds the choices,
	/// equippedParts the selected external ID or -1, partAssetMap the loaded asset,
	/// partPreviousAssetMap the asset it replaces, and equippedGO the live instance. Selecting a
	/// part changes only equippedParts. LoadAndCreateParts_Async must run to bring the assets and
	/// instances in line.
	/// </summary>
	public class CraftCharacter
	{
		public Dictionary<string, List<int>> availableParts = new Dictionary<string, List<int>> ();
		public string bodyType;
		public Dictionary<string, int> equippedParts = new Dictionary<string, int> ();
		public Dictionary<string, GameObject> equippedGO = new Dictionary<string, GameObject>();
		public AssetRef baseAsset = null;
		public GameObject rigMesh;
		public Dictionary<string, AssetRef> partAssetMap = new Dictionary<string, AssetRef>();
		public Dictionary<string, AssetRef> partPreviousAssetMap = new Dictionary<string, AssetRef>();


		public CraftCharacter( string _bodyType, MetaCard[] characterCards ) {
			int[] partIDs = PartIDsFromCharacterCards(characterCards);
			Construct(_bodyType,  partIDs );
		}


		public CraftCharacter(string _bodyType, int[] partIDs ) {
			Construct(_bodyType,  partIDs );
		}

		/// <summary>
		/// Defaults each slot to its first validated part, or -1 when the slot has none, then
		/// overlays the saved parts. It then sorts the choices so the equipped part comes first,
		/// because it gets int.MaxValue, and the rest follow by descending SortKey. Example:
		/// equipped 7 and other parts with keys 3 and 5 give [7, key-5 part, key-3 part].
		/// </summary>
		private void Construct(string _bodyType, int[] partIDs )
		{
			bodyType = _bodyType;

			foreach(string key in EnumHelper.EnumNames(typeof(BodyPartType))){
				availableParts[key] = new List<int>(CharacterManager.Instance.CompatibleParts(bodyType,key));
			}

			foreach(string key in EnumHelper.EnumNames(typeof(BodyPartType))){
				equippedParts[key] = -1;
				if (availableParts[key].Count > 0) {
					equippedParts[key] = availableParts[key][0];
				}
				partAssetMap[key] = null;
				partPreviousAssetMap[key] = null;
			}

			// Saved parts must be applied before sorting, since the sort key depends on which part
			// is equipped.
			UpdateFromParts (partIDs);
			foreach(string partType in EnumHelper.EnumNames(typeof(BodyPartType))) {
				availableParts[partType].Sort (delegate(int x, int y) {
					CharacterPartCardDefinition defX = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType (x, typeof(CharacterPartCardDefinition)) as CharacterPartCardDefinition;
					CharacterPartCardDefinition defY = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType (y, typeof(CharacterPartCardDefinition)) as CharacterPartCardDefinition;
					int resultX = x == equippedParts [partType] ? int.MaxValue : defX.SortKey ();
					int resultY = y == equippedParts [partType] ? int.MaxValue : defY.SortKey ();
					int result = resultY - resultX;
					return result;
				});
			}
		}


		/// <summary>
		/// Skips parts of another body type. A later ID for the same slot overwrites an earlier
		/// one.
		/// </summary>
		public void UpdateFromParts(int[] partExternalIDs)
		{
			foreach (int partID in partExternalIDs) {
				CharacterPartCardDefinition def = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType (partID, typeof(CharacterPartCardDefinition)) as CharacterPartCardDefinition;
				if (bodyType != def.bodyType) {
					continue;
				}
				equippedParts[def.bodyPart] = def.externalID;
			}
		}

		/// <summary>
		/// Only cards whose character definition has this craft's bodyType contribute, and their
		/// saved parts are applied in card order.
		/// </summary>
		public void UpdateFromCards(MetaCard[] cards)
		{
			foreach (MetaCard card in cards) {
				CharacterCardDefinition def = CardDefinitionManager.Instance.CardDefinitionFromExternalID<CharacterCardDefinition> (card.externalID);
				if (def.bodyType != bodyType) {
					continue;
				}
				int[] partIDs = PartIDsFromCharacterCards (new MetaCard[]{ card });
				UpdateFromParts (partIDs);
			}
		}

		private int[] PartIDsFromCharacterCards(MetaCard[] characterCards)
		{
			return CharacterManager.Instance.CraftCharacterPartIDsFromCharacterCards (characterCards);
		}
	

		// returns externalID of new part
		public int SelectNextPart(string partType)
		{
			// A slot holding -1 has no choices and stays unchanged. Otherwise the selection moves
			// one step forward and wraps: with [7, 5, 3] and 3 equipped, index 2 is the last, so
			// the result is 7. If the current part is not in the list, FindIndex gives -1 and the
			// result is the part at index 0.
			if (equippedParts [partType] == -1) {
				return -1;
			}
			
			int part = equippedParts [partType];
			List<int> equipParts = availableParts [partType];
			int index = equipParts.FindIndex (x => x == part);
			int sub = (index == (equipParts.Count - 1)) ? 0 : index+1;
			int result = equipParts [sub];
			equippedParts [partType] = result;
			return result;
		}

		public int SelectPreviousPart(string partType)
		{
			// Steps back and wraps the other way: with [7, 5, 3] and 7 equipped, index 0 wraps to
			// 3.
			if (equippedParts [partType] == -1) {
				return -1;
			}
			int part = equippedParts [partType];
			List<int> equipParts = availableParts [partType];
			int index = equipParts.FindIndex (x => x == part);
			int sub = (index <= 0) ? equipParts.Count - 1 : index - 1;
			int result = equipParts [sub];
			equippedParts [partType] = result;
			return result;
		}

		/// <summary>
		/// Destroys the slot's previous instance before storing the new one, so each slot keeps at
		/// most one live GameObject. Passing null destroys the old instance and leaves the slot
		/// empty.
		/// </summary>
		public void EquipPartGO(string partType, GameObject newGO)
		{
			if (!equippedGO.ContainsKey (partType)) {
				equippedGO [partType] = null;
			}
			if (equippedGO [partType] != null) {
				MonoBehaviour.Destroy (equippedGO [partType]);
			}
			equippedGO [partType] = newGO;
		}

		/// <summary>
		/// An unknown slot name gives an empty string. A slot holding -1 still passes -1 to the
		/// lookup.
		/// </summary>
		public string EquippedPartFriendlyID(string partType)
		{
			int externalID;
			if (!equippedParts.TryGetValue (partType, out externalID)) {
				return string.Empty;
			}
			return CardDefinitionManager.Instance.ExternalIDToFriendlyID (externalID);
		}

		/// <summary>
		/// An unknown slot name gives 0, which differs from the -1 stored for an empty slot.
		/// </summary>
		public int EquippedPartExternalID(string partType)
		{
			int externalID;
			if (!equippedParts.TryGetValue (partType, out externalID)) {
				return 0;
			}
			return externalID;
		}

		public CharacterPartCardDefinition EquippedPartCardDefinition(string partType)
		{
			int externalID;
			if (!equippedParts.TryGetValue (partType, out externalID)) {
				return null;
			}
			return CardDefinitionManager.Instance.CardDefinitionFromExternalIDType (externalID, typeof(CharacterPartCardDefinition)) as CharacterPartCardDefinition;
		}

		/// <summary>
		/// Loads the body rig only once. Later calls return at once because baseAsset stays set.
		/// </summary>
		public IEnumerator LoadBaseAsync()
		{
			if (baseAsset == null) {
				string baseAssetPath = CharacterManager.Instance.BaseCharacterAsset (bodyType);
				baseAsset = AssetManager.LoadAsset (baseAssetPath, false);
				while (!baseAsset.Loaded) {
					yield return null;
				}
			}
		}

		// requests all part assets from asset manager
		// new reference prior to release old one
		// blocking
		public IEnumerator LoadParts_Async ()
		{
			// Loads the base rig first, then each slot with a selection, one after another; each
			// waits for its asset before the next request starts. The slot's current reference is
			// moved to partPreviousAssetMap before the new request, so the old asset stays
			// referenced until CreateParts_Async has swapped instances.
			yield return CharacterManager.Instance.StartCoroutine (LoadBaseAsync ());

			foreach (var key in availableParts.Keys) {
				if (equippedParts [key] == -1) {
					continue;
				}
				bool loadPart = false;
				string partAsset = CharacterManager.Instance.CharacterPartPrefabAsset (equippedParts [key]);
				var partAssetRef = partAssetMap [key];
				if (partAssetRef != null) {
					partPreviousAssetMap [key] = partAssetRef;
				}


				var ar = AssetManager.LoadAsset (partAsset, true);
				while (!ar.Loaded) {
					yield return null;
				}
				partAssetMap [key] = ar;
			}
		}

		// creates the gameobjects from existing references to assets in managers
		// releases old assets if need be
		// takes refernce to part GO
		public IEnumerator CreateParts_Async ()
		{
			// For each slot with a loaded asset, this instantiates it, registers it in the Misc
			// partition and replaces the slot's instance; only then is the previous asset
			// unloaded. New instances start with every renderer disabled, and Show(true) makes
			// them visible. Every slot with an asset gets a new instance even if its selection did
			// not change.
			foreach (var key  in availableParts.Keys) {
				var partAssetRef = partAssetMap [key];
				if (partAssetRef == null) {
					continue;
				}
				var partGO = MonoBehaviour.Instantiate (partAssetRef.Asset) as GameObject;
				var partType = key;
				SceneManager.AddToPartition (partGO, PartitionID.Misc);
				EquipPartGO (partType, partGO);
				if (partPreviousAssetMap [key] != null) {
					partPreviousAssetMap [key].UnloadAsset ();
					partPreviousAssetMap [key] = null;
				}
				var renderers = partGO.GetComponentsInChildren<Renderer> ();
				foreach (var r in renderers) {
					r.enabled = false;
				}
			}
			yield break;
		}


		public IEnumerator LoadAndCreateParts_Async ()
		{
			// Waits for the end of a frame between loading and instantiating. Both steps run as
			// coroutines on the manager, so their lifetime follows the manager rather than the
			// caller.
			yield return CharacterManager.Instance.StartCoroutine (LoadParts_Async ());
			yield return Core.WaitForEndOfFrame;
			yield return CharacterManager.Instance.StartCoroutine(CreateParts_Async ());
		}

		/// <summary>
		/// First collects the instances and asset references of every slot and nulls the slot
		/// entries, then destroys the instances and unloads the assets. equippedGO is cleared at
		/// the end.
		/// </summary>
		public void Release()
		{
			List<GameObject> go = new List<GameObject> ();
			List<AssetRef> refs = new List<AssetRef> ();
			foreach (string key in availableParts.Keys) {
				if (equippedGO.ContainsKey (key)) {
					if (equippedGO [key] != null) {
						go.Add (equippedGO [key]);
					}
					equippedGO [key] = null;
				}
				if (partAssetMap.ContainsKey (key)) {
					if (partAssetMap [key] != null) {
						refs.Add (partAssetMap [key]);
					}
					partAssetMap [key] = null;
				}
			}

			foreach (GameObject gameObject in go) {
				GameObject.Destroy (gameObject);
			}
			foreach (AssetRef assetRef in refs) {
				AssetManager.UnloadAsset (assetRef);
			}

			equippedGO.Clear ();
		}

		/// <summary>
		/// Toggles every renderer under each slot instance, including nested children. Empty slots
		/// are skipped.
		/// </summary>
		public void Show(bool state)
		{
			foreach (GameObject go in equippedGO.Values) {
				if (go == null)
					continue;
				Renderer[] renderers = go.GetComponentsInChildren<Renderer> ();
				foreach (Renderer r in renderers) {
					r.enabled = state;
				}
			}
		}

		/// <summary>
		/// Returns the first owned character card whose definition has this bodyType, or null when
		/// the player owns none.
		/// </summary>
		public MetaCard BodyCard()
		{
			var playerCharacterCards = ProfileManagerExtensions.CharacterCards (ProfileManager.Instance);
			foreach (MetaCard characterCard in playerCharacterCards) {
				CharacterCardDefinition characterCardDef = CardDefinitionManager.Instance.CardDefinitionFromExternalIDType (characterCard.externalID, typeof(CharacterCardDefinition)) as CharacterCardDefinition;
				if (characterCardDef.bodyType == bodyType) {
					return characterCard;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true as soon as any choice in any slot is not owned and its first purchase item
		/// can be bought with gold or cash. Owned parts and parts with no purchase items are
		/// skipped.
		/// </summary>
		public bool HasPurchasableClothes()
		{
			foreach (var part in availableParts) {
				foreach (var id in part.Value) {
					MetaCard card = ProfileManager.Instance.FindCard (id);
					if (card == null) {
						var items = MetaPurchaseManager.Instance.GetPurchaseItemsByCardID (id);
						if (items != null) {
							if (items[0].CanBuyWithGold || items[0].CanBuyWithCash) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
