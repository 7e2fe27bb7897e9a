/*
 * Builds a deck of EnemyCards from a profile, optionally shuffled, and forwards buff cards to
 * every card it holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyDeck : ItemDeck
{
    public EnemyDeck(IEnumerable<string> enemyProfile, bool doShuffle)
    {
        normalisedFrequencies = true;
        foreach (string enemy in enemyProfile)
        {
            itemCards.Add(new EnemyCard(enemy));
        }

        if (doShuffle)
        {
            ShuffleDeck();
        }
        // The random-pull flag follows doShuffle, so shuffling and this flag are either both on or
        // both off.
        pullRandomCard = doShuffle;
    }

    public void TryApplyBuffCard(EnemyBuffCard buffCard)
    {
        foreach (ItemCard itemCard in itemCards)
        {
            // The constructor only adds EnemyCards, so this cast relies on that.
            var enemyCard = itemCard as EnemyCard;
            enemyCard.TryApplyBuffCard(buffCard);
        }
    }
}
