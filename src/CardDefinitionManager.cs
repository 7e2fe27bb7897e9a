using System;
using System.Collections.Generic;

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

	public void LoadData()
	{
		throw new NotImplementedException();
	}

	public void RegisterCardDefinitions(IEnumerable<CardDefinition> definitions, Type definitionType, Type cardType, CardInstancedDelegate onInstanced = null)
	{
		throw new NotImplementedException();
	}

	public void RegisterCardTitleTextMap(Type cardType, CardTextDelegate titleText)
	{
		throw new NotImplementedException();
	}

	public void RegisterCardBodyTextMap(Type cardType, CardTextDelegate bodyText)
	{
		throw new NotImplementedException();
	}

	public void RegisterCardFilterPredicate(Type cardType, CardFilterPredicate predicate)
	{
		throw new NotImplementedException();
	}

	public CardDefinition CardDefinitionFromExternalID(int externalID)
	{
		throw new NotImplementedException();
	}

	public T CardDefinitionFromExternalID<T>(int externalID) where T : CardDefinition
	{
		throw new NotImplementedException();
	}

	public CardDefinition CardDefinitionFromExternalIDType(int externalID, Type definitionType)
	{
		throw new NotImplementedException();
	}

	public List<T> CardDefinitionsFromExternalID<T>(int[] externalIDs) where T : CardDefinition
	{
		throw new NotImplementedException();
	}

	public CardDefinition CardDefinitionFromFriendlyID(string friendlyID)
	{
		throw new NotImplementedException();
	}

	public T CardDefinitionFromFriendlyID<T>(string friendlyID) where T : CardDefinition
	{
		throw new NotImplementedException();
	}

	public CardDefinition CardDefinitionFromFriendlyIDType(string friendlyID, Type definitionType)
	{
		throw new NotImplementedException();
	}

	public IEnumerable<CardDefinition> CardDefinitions(Type definitionType)
	{
		throw new NotImplementedException();
	}

	public List<T> CardDefinitions<T>() where T : CardDefinition
	{
		throw new NotImplementedException();
	}

	public string ExternalIDToFriendlyID(int externalID)
	{
		throw new NotImplementedException();
	}

	public int FriendlyIDToExternalID(string friendlyID)
	{
		throw new NotImplementedException();
	}

	public string ExternalIDTypeToFriendlyID(int externalID, Type definitionType)
	{
		throw new NotImplementedException();
	}

	public int FriendlyIDTypeToExternalID(string friendlyID, Type definitionType)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The friendly id of the definition of the player's card with this internal id.
	/// </summary>
	public string InternalIDToFriendlyID(MetaID internalID)
	{
		throw new NotImplementedException();
	}

	public Type CardTypeFromDefinitionType(Type definitionType)
	{
		throw new NotImplementedException();
	}

	public MetaCard InstanceCardFromFriendlyID(string friendlyID)
	{
		throw new NotImplementedException();
	}

	public string CardTitleText(string friendlyID)
	{
		throw new NotImplementedException();
	}

	public string RequestCardImageMaterialPath(string friendlyID, CardGFXType gfxType, string variant = null)
	{
		throw new NotImplementedException();
	}
}
