/*
 * Keeps a pile's cards in a list whose end is the top. AddCard appends a card and points the
 * card's parentPile back at this pile, and GetTopCard reads or pops the last entry.
 * isLastCardFromDeck records whether the latest addition came from the deck.
 */
using System.Collections.Generic;
using System.Linq;

public class GRCardsPileData {
    public GRSeatData seat;
	public bool isLastCardFromDeck;
	public List<GRCardData> cards;
    
    public GRCardsPileData() {
		cards = new List<GRCardData>();
		isLastCardFromDeck = true;
    }
    
    public void AddCard( GRCardData card, bool isFromDeck = true ) {
		isLastCardFromDeck = isFromDeck;
        cards.Add( card );
        card.parentPile = this;
    }
	
    public void RemoveCard( GRCardData card ) {
        cards.Remove( card );
    }
    
    /// <summary>
    /// Assigns a new sorted list, so any reference to the old list held elsewhere keeps the old
    /// order.
    /// </summary>
    public void Sort() {
        cards = cards
                .OrderBy ( c => c.Suit )
                .ThenBy  ( c => c.Rank )
                .ToList();
    }

    public void SortDescending() {
        cards = cards
                .OrderBy ( c => c.Suit )
                .ThenByDescending  ( c => c.Rank )
                .ToList();
    }
	
    public GRCardData GetTopCard( bool remove = true ) {
		// Throws on an empty pile.
		GRCardData card = cards[cards.Count - 1];
		if( remove ) {
        	cards.Remove( card );
		}
        return card;
    }
	
	public void Reset() {
		cards.Clear();
    }
}
