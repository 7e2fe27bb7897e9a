/// <summary>
/// Definition and card types for access cards, with no members beyond their base classes.
/// </summary>
public class AccessCardDefinition : CardDefinition
{
}

public class AccessCard : CardTypeBase
{
}
