/*
 * Loads the shipped card data files into CardDefinitionManager the way the game's loaders would,
 * then checks lookups by external ID, friendly ID and definition type, and building cards from
 * friendly IDs. Feed reads a file under Application.dataPath and hands its text to a loader
 * delegate. LoadCatalogue registers the three card files through that path, with Instancer binding
 * each manager's non-public callback by reflection. Each test calls LoadCatalogue first, so every
 * lookup runs against a filled catalogue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CardCatalogueTests : EngineReset
{
	/// <summary>
	/// Hands a data file's text to a loader's delegate, as ServerDataManager does once the file arrives.
	/// </summary>
	internal static void Feed(string fileName, ServerDataManager.ServerResponseDataFile loader)
	{
		// The assertion fails the test when the loader reports that it could not take the file's
		// text.
		Assert.True(loader(File.ReadAllText(Path.Combine(Application.dataPath, fileName))));
	}

	/// <summary>The shipped tweak (NewHeistTweak.JSON), through MetaConstsManager's own delegate.</summary>
	internal static void FeedTweak()
	{
		// ConfirmTweak is a non-public static field, hence GetValue(null); if the field is
		// missing, GetField returns null and this line throws.
		Feed("NewHeistTweak.JSON", (ServerDataManager.ServerResponseDataFile)typeof(MetaConstsManager).GetField("ConfirmTweak", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
	}

	/// <summary>
	/// What ItemManager's and MetaAbilityManager's loaders do with their files, with the managers' own
	/// instancing delegates.
	/// </summary>
	static void LoadCatalogue()
	{
		CardDefinitionManager cdm = CardDefinitionManager.Instance;
		// LoadData runs before any RegisterCardDefinitions call.
		cdm.LoadData();
		Feed("HeistCommodityCards.JSON", data =>
		{
			cdm.RegisterCardDefinitions(ZalleLix.ToObject<List<CommodityCardDefinition>>(data).Cast<CardDefinition>(), typeof(CommodityCardDefinition), typeof(CommodityCard), Instancer(ItemManager.Instance, "OnCommodityCardInstanced"));
			return true;
		});
		Feed("HeistAbilityCards.JSON", data =>
		{
			cdm.RegisterCardDefinitions(ZalleLix.ToObject<List<AbilityCardDefinition>>(data).Cast<CardDefinition>(), typeof(AbilityCardDefinition), typeof(AbilityCard), Instancer(MetaAbilityManager.Instance, "OnAbilityCardInstanced"));
			return true;
		});
		Feed("HeistWeaponBasePartCards.JSON", data =>
		{
			// Unlike the other two files, the weapon base parts are registered without an
			// instancing delegate.
			cdm.RegisterCardDefinitions(ZalleLix.ToObject<List<WeaponBasePartCardDefinition>>(data).Cast<CardDefinition>(), typeof(WeaponBasePartCardDefinition), typeof(WeaponBasePartCard));
			return true;
		});
	}

	/// <summary>
	/// GetMethod finds only a non-public instance method; if the name is wrong it returns null and
	/// CreateDelegate throws.
	/// </summary>
	static CardDefinitionManager.CardInstancedDelegate Instancer(object manager, string method)
	{
		MethodInfo info = manager.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
		return (CardDefinitionManager.CardInstancedDelegate)Delegate.CreateDelegate(typeof(CardDefinitionManager.CardInstancedDelegate), manager, info);
	}

	[Fact]
	public void DefinitionsAreFoundByExternalIDFriendlyIDAndType()
	{
		LoadCatalogue();
		CardDefinitionManager cdm = CardDefinitionManager.Instance;

		Assert.Equal("commodityCash", cdm.CardDefinitionFromExternalID(18001).friendlyID);
		// The ":100" amount after the colon does not change the lookup, which still resolves to
		// commodityCash's ID.
		Assert.Equal(18001, cdm.FriendlyIDToExternalID("commodityCash:100"));
		Assert.IsType<AbilityCardDefinition>(cdm.CardDefinitionFromFriendlyID("abilityArmour_2"));
		Assert.Null(cdm.CardDefinitionFromFriendlyID<AbilityCardDefinition>("commodityCash"));
		Assert.Equal("jigsawRifle", cdm.ExternalIDTypeToFriendlyID(4002, typeof(WeaponBasePartCardDefinition)));
		// A known ID asked for under the wrong definition type gives an empty string, not null.
		Assert.Equal(string.Empty, cdm.ExternalIDTypeToFriendlyID(4002, typeof(AbilityCardDefinition)));
		Assert.Equal(4, cdm.CardDefinitions<AbilityCardDefinition>().Count);
		// The unknown 10000 is skipped, and the rest keep the order of the input array.
		Assert.Equal(new[] { "commodityGold", "commodityCash" }, cdm.CardDefinitionsFromExternalID<CommodityCardDefinition>(new[] { 18000, 10000, 18001 }).Select(x => x.friendlyID));
		Assert.Equal(typeof(CommodityCard), cdm.CardTypeFromDefinitionType(typeof(CommodityCardDefinition)));
		Assert.Null(cdm.CardDefinitionFromExternalID(99999));
		Assert.Equal(0, cdm.FriendlyIDToExternalID("noSuchCard"));
	}

	[Fact]
	public void CardsAreInstancedFromFriendlyIDsAndKnowTheirType()
	{
		LoadCatalogue();
		CardDefinitionManager cdm = CardDefinitionManager.Instance;

		MetaCard cash = cdm.InstanceCardFromFriendlyID("commodityCash:250");
		Assert.Equal(18001, cash.ExternalID);
		Assert.True(cash.IsCommodityCard());
		// The number after the colon becomes the card's amount: "commodityCash:250" gives 250.
		Assert.Equal(250, cash.CommodityCardAmount());

		MetaCard ability = cdm.InstanceCardFromFriendlyID("abilityDamage_1:3");
		Assert.True(ability.IsAbilityCard());
		Assert.Equal(3, ability.GetValue());
		// A card that is not a commodity reports an amount of 0.
		Assert.Equal(0, ability.CommodityCardAmount());

		// This card is built directly with its ID and data and is not instanced through the
		// manager.
		MetaCard jigsaw = new MetaCard { ExternalID = 4000, Data = new[] { "2" } };
		Assert.True(jigsaw.IsJigsawCard());
		Assert.False(jigsaw.IsCommodityCard());
		Assert.Null(cdm.InstanceCardFromFriendlyID("noSuchCard"));
		Assert.Equal(TextManager.Msg("CTITLE_commodityCash"), cdm.CardTitleText("commodityCash:250"));
	}
}
