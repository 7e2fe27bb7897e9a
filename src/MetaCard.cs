using System;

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
		throw new NotImplementedException();
	}

	public void SetValue(int value)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The card class (a CardTypeBase subclass) of this card's definition.
	/// </summary>
	public Type CardType()
	{
		throw new NotImplementedException();
	}

	public bool VerifyType<T>() where T : CardTypeBase
	{
		throw new NotImplementedException();
	}

	public bool IsCharacterBaseCard()
	{
		throw new NotImplementedException();
	}

	public bool IsAbilityCard()
	{
		throw new NotImplementedException();
	}

	public bool IsWeaponBaseCard()
	{
		throw new NotImplementedException();
	}

	public bool IsCommodityCard()
	{
		throw new NotImplementedException();
	}

	public bool IsJigsawCard()
	{
		throw new NotImplementedException();
	}

	public bool IsAccessCard()
	{
		throw new NotImplementedException();
	}

	public bool IsPVPStageCard()
	{
		throw new NotImplementedException();
	}
}
