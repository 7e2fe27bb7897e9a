/// <summary>
/// Adds no members of its own; everything comes from CardTypeBase.
/// </summary>
public class PVPStageCard : CardTypeBase
{
}
