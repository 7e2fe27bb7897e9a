/// <summary>
/// Card definition for a defender that the player puts on a stage of its PVP base.
/// </summary>
public class PVPDefenderCardDefinition : CardDefinition
{
}
