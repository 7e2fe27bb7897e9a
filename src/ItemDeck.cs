/*
 * Holds a list of item cards and hands them out either in order, wrapping back to the first, or by
 * a frequency-weighted random draw, as pullRandomCard selects. ConsumeCard removes a card and
 * restarts the ordered sequence. Subclasses fill itemCards and may shuffle it.
 */
using Rand = System.Random;
using LinkedCardList = System.Collections.Generic.List<ItemCard>;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ItemDeck
{
    protected bool normalisedFrequencies { private get; set; }
	protected  List<ItemCard> itemCards = new List<ItemCard>();

	//--------------------------------------------------------------------------------
	protected int cardIndex;
	protected bool pullRandomCard;
	
	//--------------------------------------------------------------------------------
	protected ItemDeck()
	{
	}
	
	//--------------------------------------------------------------------------------
	public int CardCount()
	{
		return itemCards.Count;
	}
	
	//--------------------------------------------------------------------------------
	protected void ShuffleDeck()
	{
		LinkedCardList listNew = new LinkedCardList();
		// Relies on PopRandom taking a card out of itemCards on each pass; the drained list is
		// then replaced by the new one.
		while(itemCards.Count > 0)
		{
			ItemCard nextCard = itemCards.PopRandom();
			listNew.Add(nextCard);
		}
		itemCards = listNew;
	}

	//--------------------------------------------------------------------------------
	public ItemCard PullCard()
	{
		if (pullRandomCard)
		{
			return PullRandomCard();
		}
		else
		{
			return PullNextCard();
		}
	}
	
	//--------------------------------------------------------------------------------
	public ItemCard PullNextCard()
	{
		if ((itemCards == null) || (itemCards.Count == 0))
		{
			return null;
		}
		
		// Wraps round-robin: with 3 cards, pulls return indices 0, 1, 2, 0, and so on.
		if (cardIndex >= itemCards.Count)
		{
			cardIndex = 0;	
		}
		
		return itemCards[cardIndex++];
	}
	
	//--------------------------------------------------------------------------------
	public bool ConsumeCard(ItemCard consumeCard)
	{
		if ((itemCards == null) || (itemCards.Count == 0) || (consumeCard == null))
		{
			return false;
		}
		
		bool outcome = itemCards.Remove(consumeCard);
		
		if (outcome == true)
		{
			// After a removal, the ordered sequence restarts from the first card.
			cardIndex = 0;
		}
		
		return outcome;
	}

    public ItemCard PullRandomCard()
    {
		if ((itemCards == null) || (itemCards.Count == 0))
		{
			return null;
		}
		
		// the randomly chosen quantity we will iterate down to find the winning card
		float pullRand = Random.Range(0.0f, 100.0f);
		float totalRange = 0;		// reset anticipated total
		ItemCard winningCard = null;

        // find appropriated normalisation factor (added for real time probability updates)
        foreach( ItemCard i in itemCards )
        {
            totalRange += i.frequency;
        }
        // Weights are scaled to sum to 100 to match the 0-100 draw. Example: frequencies 25 and 75
        // with a draw of 30 leave 5 after the first card and go below 0 on the second, so the
        // second card wins. Totals below 1 are raised to 1, so their scaled weights cover less
        // than 100 and the draw can return null.
        totalRange = Mathf.Max( totalRange, 1.0f );
        float normalisationFactor = 100.0f / totalRange;

        foreach ( ItemCard i in itemCards )
        {
            pullRand -= i.frequency * normalisationFactor;
            if ( pullRand <= 0 )
            {
                winningCard = i;
                break;
            }
        }
      
        return winningCard;
    }

		public IList<ItemCard> AllCards( )
		{
			// Returns the deck's own list, not a copy, so changes made through it affect later
			// pulls.
			return this.itemCards;
		}
	
}
