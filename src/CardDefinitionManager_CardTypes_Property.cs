/// <summary>
/// Definition and card types for property cards, with no members beyond their base classes.
/// </summary>
public class PropertyCardDefinition : CardDefinition
{
}

public class PropertyCard : CardTypeBase
{
}
