/*
 * Wraps a private GRCardsPileData that holds a hand's unmelded cards and exposes its live list, a
 * point total, sorting and reset. AddCard skips cards already present and marks each added card as
 * not from the deck. IsWorthToAdd and GetHighestCard inspect the current cards to judge a
 * candidate or pick one by rank.
 */
using System.Collections.Generic;
using System.Linq;
	
public class GRDeadwoodData {
	private GRCardsPileData _cardsPile;
	
	public GRDeadwoodData() {
		_cardsPile = new GRCardsPileData();
	}
	
	public int Count {
		get { return _cardsPile.cards.Count; }
	}
    
	public List<GRCardData> Cards {
		get { return _cardsPile.cards; }
	}
	
	public void AddCard( GRCardData card ) {
		if( !_cardsPile.cards.Contains( card ) ) {
			_cardsPile.AddCard( card, false );
		}
	}
		
	public int GetPoints() {
		int pts = 0;
		
		for( int i = 0 ; i < _cardsPile.cards.Count ; ++i ) {
			pts += _cardsPile.cards[ i ].points;
		}
		
		return pts;
	}
	
	public bool IsWorthToAdd( GRCardData card ) {
		// With zero or one card the answer is false. Otherwise, a shared suit counts, and so does
		// a non-Ace card one rank below a held card. For example, holding the 7 and 9 of hearts, a
		// 6 of spades qualifies because 7 − 1 = 6.
		if( _cardsPile.cards.Count > 1 ) {
			for( int i = 0 ; i < _cardsPile.cards.Count ; ++i ) {
				GRCardData currCard = _cardsPile.cards[i];
				if( currCard.Suit == card.Suit ) {
					return true;
				} else {
					if( card.Rank != GRCardData.CardRank.Ace ) {
						if( (int)currCard.Rank - 1 == (int)card.Rank ) {
							return true;
						}
					} else {
						if( (int)currCard.Rank + 1 == (int)card.Rank ) {
							return true;
						}
					}
				}
			}
		}
		
		return false;
	}
	
	public GRCardData GetHighestCard( GRCardData card = null ) {
		GRCardData highestCard = null;
		List<GRCardData> cards = _cardsPile.cards
								.OrderByDescending ( c => c.Rank )
								.ToList();
		
		// With an excluded card, returns the highest rank that differs from it in suit or rank, or
		// null. Without one, returns the highest rank, or null when empty.
		if( card != null ) {
			for( int i = 0 ; i < cards.Count ; ++i ) {
				GRCardData currCard = cards[i];
				if( !currCard.IsSameOf( card ) ) {
					return currCard;
				}
			}
		} else {
			if( cards.Count > 0 ) {
				highestCard = cards[0];
			}
		}
		
		return highestCard;
	}
	
	public GRCardData GetLastCard() {
		return _cardsPile.cards[0];
	}
		
	public void Sort() {
		_cardsPile.Sort();
	}

	public void SortDescending() {
		_cardsPile.SortDescending();
	}
	
	public void Reset() {
		_cardsPile.Reset();
	}
}
