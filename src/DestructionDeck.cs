/*
 * Builds a deck with one DestructionCard per profile entry, marks its frequencies as normalised,
 * and shuffles it immediately.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestructionDeck : ItemDeck
{
    public DestructionDeck(IEnumerable<string> destructionProfile)
    {
        normalisedFrequencies = true;
        foreach (string destructable in destructionProfile)
        {
            itemCards.Add(new DestructionCard(destructable));
        }
        ShuffleDeck();
    }

}
