/// <summary>
/// Card definition for a character, adding only its body type.
/// </summary>
public class CharacterCardDefinition : CardDefinition
{
	public string bodyType;
}

public class CharacterCard : CardTypeBase
{
}
