using System;
using System.Globalization;

/// <summary>
/// A card the player (or another player) owns, as the server sends it: the definition it is an
/// instance of (ExternalID), its own id (InternalID) and its data fields. The lower-case
/// externalID and internalID read the same values. MetaCardExtensions adds the per-type accessors.
/// </summary>
public class MetaCard
{
	public int ExternalID;
	public MetaID InternalID;
	public string[] Data;

	public MetaCard()
	{
	}

	public MetaCard(MetaCard other)
	{
		ExternalID = other.ExternalID;
		InternalID = other.InternalID;
		Data = (other.Data == null) ? null : (string[])other.Data.Clone();
	}

	public int externalID
	{
		get { return ExternalID; }
	}

	public MetaID internalID
	{
		get { return InternalID; }
	}

	public int GetValue()
	{
		return (Data == null || Data.Length == 0) ? 0 : int.Parse(Data[0], CultureInfo.InvariantCulture);
	}

	public void SetValue(int value)
	{
		if (Data == null || Data.Length == 0)
		{
			Data = new string[1];
		}
		Data[0] = value.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The card class (a CardTypeBase subclass) of this card's definition.
	/// </summary>
	public Type CardType()
	{
		CardDefinition definition = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(ExternalID);
		return (definition == null) ? null : MonoSingletonAuto<CardDefinitionManager>.Instance.CardTypeFromDefinitionType(definition.GetType());
	}

	public bool VerifyType<T>() where T : CardTypeBase
	{
		return CardType() == typeof(T);
	}

	public bool IsCharacterBaseCard()
	{
		return VerifyType<CharacterCard>();
	}

	public bool IsAbilityCard()
	{
		return VerifyType<AbilityCard>();
	}

	public bool IsWeaponBaseCard()
	{
		return VerifyType<WeaponBaseCard>();
	}

	public bool IsCommodityCard()
	{
		return VerifyType<CommodityCard>();
	}

	public bool IsJigsawCard()
	{
		return VerifyType<WeaponBasePartCard>();
	}

	public bool IsAccessCard()
	{
		return VerifyType<AccessCard>();
	}

	public bool IsPVPStageCard()
	{
		return VerifyType<PVPStageCard>();
	}
}
