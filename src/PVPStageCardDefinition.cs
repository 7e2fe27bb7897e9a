/// <summary>
/// Card definition for a stage of the player's PVP base (a defence that defenders are put on);
/// a stage's next level is the card with the next external id, its first level a whole hundred.
/// </summary>
public class PVPStageCardDefinition : CardDefinition
{
}
