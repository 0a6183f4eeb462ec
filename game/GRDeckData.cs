/*
 * Builds the full deck once in _cards, one card per suit and rank (4 × 13 = 52), and deals from
 * the working copy _cardsCopy that Cards exposes. The copy starts empty, so Reset must run before
 * dealing. Reset refills the copy with the same card objects, and the list's end is the top.
 */
using System.Collections.Generic;
using System.Linq;

	
public class GRDeckData {
	public const int DECK_SIZE = 52;

	private List<GRCardData> _cards;
	private List<GRCardData> _cardsCopy;
	
	public GRDeckData() {
		_cards = new List<GRCardData>( DECK_SIZE );
		_cardsCopy = new List<GRCardData>( DECK_SIZE );
		for( int i = 1 ; i < (int)GRCardData.CardSuit.Count ; ++i ) {
			GRCardData.CardSuit suit = (GRCardData.CardSuit)i;
			for( int j = 1 ; j < (int)GRCardData.CardRank.Count ; ++j ) {
				GRCardData.CardRank rank = (GRCardData.CardRank)j;
				GRCardData card = new GRCardData( suit, rank );
				_cards.Add( card );
			}
		}
	}
	
	public List<GRCardData> Cards {
		get { return _cardsCopy; }
	}
    
	public void Shuffle() {
		_cardsCopy = FPLRandom.Shuffle( _cardsCopy );
	}
	
	public void Reset() {
		_cardsCopy.Clear();
		_cardsCopy = new List<GRCardData>( _cards );
	}
	
	public GRCardData GetTopCard( bool remove = true ) {
		GRCardData card = _cardsCopy[_cardsCopy.Count - 1];
		if( remove ) {
			_cardsCopy.Remove( card );
		}
		return card;
	}
				
	public void SetForTie() {
		// Replaces the working copy with two blank cards.
		_cardsCopy = new List<GRCardData>() { new GRCardData(), new GRCardData() };
	}
	
	public void SetForBotKnock( GRCardData card ) {
		_cardsCopy[_cardsCopy.Count - 1] = card;
	}
}
