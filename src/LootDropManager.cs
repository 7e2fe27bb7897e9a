/// <summary>
/// Loot drops in a level; ProjectGlobals creates it with the other managers.
/// </summary>
public class LootDropManager : MonoSingletonAuto<LootDropManager>
{
}
