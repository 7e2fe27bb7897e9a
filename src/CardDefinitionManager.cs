using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The registry of card definitions. Each data loader registers its definitions with the
/// definition class and the card class (a CardTypeBase subclass) they belong to; the rest of the
/// game looks definitions up by external id (number) or friendly id (name), converts between the
/// ids, gets card titles and body texts, and the paths of card images.
/// </summary>
public class CardDefinitionManager : MonoSingletonAuto<CardDefinitionManager>
{
	public enum CardGFXType
	{
		Small,
		Large,
		HUD,
		MapIcon,
		BuildingBanner,
		BuildingThumbnail,
		MapModel,
		CharHead,
		SpinForCashUI,
	}

	/// <summary>
	/// Fills in a card made from a definition; initialiser is what InstanceCard was given.
	/// </summary>
	public delegate MetaCard CardInstancedDelegate(CardDefinition definition, MetaCard card, object initialiser);

	public delegate string CardTextDelegate(MetaCard card);

	public delegate bool CardFilterPredicate(MetaCard cardA, MetaCard cardB);

	private readonly Dictionary<int, CardDefinition> definitionsByExternalID = new Dictionary<int, CardDefinition>();
	private readonly Dictionary<string, CardDefinition> definitionsByFriendlyID = new Dictionary<string, CardDefinition>();
	private readonly Dictionary<Type, List<CardDefinition>> definitionsByType = new Dictionary<Type, List<CardDefinition>>();
	private readonly Dictionary<Type, Type> cardTypesByDefinitionType = new Dictionary<Type, Type>();
	private readonly Dictionary<Type, CardInstancedDelegate> instancedDelegates = new Dictionary<Type, CardInstancedDelegate>();
	private readonly Dictionary<Type, CardTextDelegate> titleTextMaps = new Dictionary<Type, CardTextDelegate>();
	private readonly Dictionary<Type, CardTextDelegate> bodyTextMaps = new Dictionary<Type, CardTextDelegate>();
	private readonly Dictionary<Type, CardFilterPredicate> filterPredicates = new Dictionary<Type, CardFilterPredicate>();

	/// <summary>
	/// Starts a boot's catalogue afresh: the card loaders that run after it register their definitions again.
	/// </summary>
	public void LoadData()
	{
		definitionsByExternalID.Clear();
		definitionsByFriendlyID.Clear();
		definitionsByType.Clear();
		cardTypesByDefinitionType.Clear();
		instancedDelegates.Clear();
		titleTextMaps.Clear();
		bodyTextMaps.Clear();
		filterPredicates.Clear();
	}

	public void RegisterCardDefinitions(IEnumerable<CardDefinition> definitions, Type definitionType, Type cardType, CardInstancedDelegate onInstanced = null)
	{
		List<CardDefinition> list = new List<CardDefinition>(definitions);
		foreach (CardDefinition definition in list)
		{
			definitionsByExternalID[definition.externalID] = definition;
			definitionsByFriendlyID[definition.friendlyID] = definition;
		}
		definitionsByType[definitionType] = list;
		cardTypesByDefinitionType[definitionType] = cardType;
		instancedDelegates[cardType] = onInstanced;
	}

	public void RegisterCardTitleTextMap(Type cardType, CardTextDelegate titleText)
	{
		titleTextMaps[cardType] = titleText;
	}

	public void RegisterCardBodyTextMap(Type cardType, CardTextDelegate bodyText)
	{
		bodyTextMaps[cardType] = bodyText;
	}

	public void RegisterCardFilterPredicate(Type cardType, CardFilterPredicate predicate)
	{
		filterPredicates[cardType] = predicate;
	}

	public CardDefinition CardDefinitionFromExternalID(int externalID)
	{
		CardDefinition definition;
		definitionsByExternalID.TryGetValue(externalID, out definition);
		return definition;
	}

	public T CardDefinitionFromExternalID<T>(int externalID) where T : CardDefinition
	{
		return CardDefinitionFromExternalID(externalID) as T;
	}

	public CardDefinition CardDefinitionFromExternalIDType(int externalID, Type definitionType)
	{
		return CardDefinitions(definitionType).FirstOrDefault(x => x.externalID == externalID);
	}

	public List<T> CardDefinitionsFromExternalID<T>(int[] externalIDs) where T : CardDefinition
	{
		return externalIDs.Select(x => CardDefinitionFromExternalID<T>(x)).Where(x => x != null).ToList();
	}

	/// <summary>
	/// A friendly id may carry a quantity, as rewards and criteria write it ("commodityCash:100").
	/// </summary>
	public CardDefinition CardDefinitionFromFriendlyID(string friendlyID)
	{
		CardDefinition definition;
		definitionsByFriendlyID.TryGetValue(friendlyID.Split(':')[0], out definition);
		return definition;
	}

	public T CardDefinitionFromFriendlyID<T>(string friendlyID) where T : CardDefinition
	{
		return CardDefinitionFromFriendlyID(friendlyID) as T;
	}

	public CardDefinition CardDefinitionFromFriendlyIDType(string friendlyID, Type definitionType)
	{
		string id = friendlyID.Split(':')[0];
		return CardDefinitions(definitionType).FirstOrDefault(x => x.friendlyID == id);
	}

	public IEnumerable<CardDefinition> CardDefinitions(Type definitionType)
	{
		List<CardDefinition> list;
		return definitionsByType.TryGetValue(definitionType, out list) ? list : new List<CardDefinition>();
	}

	public List<T> CardDefinitions<T>() where T : CardDefinition
	{
		return CardDefinitions(typeof(T)).Cast<T>().ToList();
	}

	public string ExternalIDToFriendlyID(int externalID)
	{
		return FriendlyID(CardDefinitionFromExternalID(externalID));
	}

	/// <summary>
	/// 0 (no card) when no definition has this friendly id.
	/// </summary>
	public int FriendlyIDToExternalID(string friendlyID)
	{
		return ExternalID(CardDefinitionFromFriendlyID(friendlyID));
	}

	public string ExternalIDTypeToFriendlyID(int externalID, Type definitionType)
	{
		return FriendlyID(CardDefinitionFromExternalIDType(externalID, definitionType));
	}

	public int FriendlyIDTypeToExternalID(string friendlyID, Type definitionType)
	{
		return ExternalID(CardDefinitionFromFriendlyIDType(friendlyID, definitionType));
	}

	/// <summary>
	/// The friendly id of the definition of the player's card with this internal id.
	/// </summary>
	public string InternalIDToFriendlyID(MetaID internalID)
	{
		MetaCard card = MonoSingletonAuto<ProfileManager>.Instance.FindCard(internalID);
		return (card == null) ? string.Empty : ExternalIDToFriendlyID(card.ExternalID);
	}

	public Type CardTypeFromDefinitionType(Type definitionType)
	{
		Type cardType;
		cardTypesByDefinitionType.TryGetValue(definitionType, out cardType);
		return cardType;
	}

	/// <summary>
	/// A new card of the definition, filled in by its card type's delegate, which gets the whole
	/// friendly id (with any quantity) as its initialiser; null when no definition has the id.
	/// </summary>
	public MetaCard InstanceCardFromFriendlyID(string friendlyID)
	{
		CardDefinition definition = CardDefinitionFromFriendlyID(friendlyID);
		if (definition == null)
		{
			return null;
		}
		MetaCard card = new MetaCard();
		card.ExternalID = definition.externalID;
		card.Data = new string[0];
		CardInstancedDelegate onInstanced;
		if (instancedDelegates.TryGetValue(CardTypeFromDefinitionType(definition.GetType()), out onInstanced) && onInstanced != null)
		{
			card = onInstanced(definition, card, friendlyID);
		}
		return card;
	}

	/// <summary>
	/// The title from the card type's title map, else the game text "CTITLE_" + friendly id.
	/// </summary>
	public string CardTitleText(string friendlyID)
	{
		CardDefinition definition = CardDefinitionFromFriendlyID(friendlyID);
		CardTextDelegate titleText;
		if (definition != null && titleTextMaps.TryGetValue(CardTypeFromDefinitionType(definition.GetType()), out titleText))
		{
			return titleText(InstanceCardFromFriendlyID(friendlyID));
		}
		return TextManager.Msg("CTITLE_" + friendlyID.Split(':')[0]);
	}

	/// <summary>
	/// The material of a card's image, by kind of image and variant, for example
	/// "Assets/Interface/MetaGame_Heist/Cards/MapModel/Materials/2/MET_propertyMobBank.mat";
	/// null when no definition has the id.
	/// </summary>
	public string RequestCardImageMaterialPath(string friendlyID, CardGFXType gfxType, string variant = null)
	{
		CardDefinition definition = CardDefinitionFromFriendlyID(friendlyID);
		if (definition == null)
		{
			return null;
		}
		if (gfxType == CardGFXType.MapModel)
		{
			// the map's building models are prefabs, the model's file named by the variant
			return string.Format("Assets/Interface/MetaGame_Heist/MapBuildingModels/1/Prefab/PF_MET_{0}.prefab", string.IsNullOrEmpty(variant) ? definition.friendlyID : variant);
		}
		return string.Format("Assets/Interface/MetaGame_Heist/Cards/{0}/Materials/{1}MET_{2}.mat", gfxType, string.IsNullOrEmpty(variant) ? string.Empty : variant + "/", definition.friendlyID);
	}

	private static string FriendlyID(CardDefinition definition)
	{
		return (definition == null) ? string.Empty : definition.friendlyID;
	}

	private static int ExternalID(CardDefinition definition)
	{
		return (definition == null) ? 0 : definition.externalID;
	}
}
