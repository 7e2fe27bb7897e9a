/// <summary>
/// Data object to load in data that maps a deckSetID to a deck collection
/// </summary>
public class EnemyDeckSet
{
    /// <summary>
    /// The enemy deck set ID
    /// </summary>
    public string deckSetID;
    /// <summary>
    /// An array of enemies that determine the deck
    /// </summary>
    public string[] decks;
}
