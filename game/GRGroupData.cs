/*
 * Models a meld of same-rank cards with distinct suits. An empty group accepts any card, and the
 * first card added fixes the rank. Each later card must match that rank and bring a new suit, and
 * the list is re-sorted by suit after every add. Two cards make the group partial and three or
 * more complete. The suit order lets IsSameOf compare groups position by position.
 */
using System.Linq;
	
public class GRGroupData : GRMeldData {
    private GRCardData.CardRank _rank;

	public GRGroupData() : base( 4 ) {
	}
	
	public override bool IsPartial {
		get { return (_cards.Count == 2); }
	}
 
	public override bool IsCompleted {
		get { return (_cards.Count >= 3); }
	}
	
	public override bool IsValidToAdd( GRCardData card, bool noComplete = true ) {
		bool isValid = false;
		
		if( _cards.Count > 0 ) {
			if( _rank == card.Rank && HasDifferentSuit( card ) ) {
				// With noComplete false, a card is refused once the group holds three. For
				// example, with the 7 of hearts, spades and diamonds, a 7 of clubs passes only
				// when noComplete is true.
				if( !noComplete ) {
					isValid = !IsCompleted;
				} else {
					isValid = true;
				}
			}
		} else {
			isValid = true;
		}
		
		return isValid;
	}

    public override void Sort() {
        _cards = _cards
                .OrderBy ( card => card.Suit )
                .ToList();
    }
	
	public override void AddCard( GRCardData card ) {
		if( _rank == GRCardData.CardRank.None ) {
			_rank = card.Rank;
		}
		
		_cards.Add( card );
		Sort();
	}
	
	public override int GetPoints() {
		int pts = 0;
		
		for( int i = 0 ; i < _cards.Count ; ++i ) {
			pts += _cards[ i ].points;
		}
		
		return pts;
	}

	public override bool IsSameOf( GRMeldData other ) {
		if( other.Cards.Count == _cards.Count ) {
			Sort();
			other.Sort();
			
			int otherIndx = 0;
			for( int i = 0 ; i < _cards.Count ; ++i ) {
				if( !_cards[ otherIndx ].IsSameOf( other.Cards[ otherIndx ] ) ) {
					return false;
				}
				otherIndx++;
			}
			return true;
		}
			
		
		return false;
	}
	
	private bool HasDifferentSuit( GRCardData card ) {
		for( int i = 0 ; i < _cards.Count ; ++i ) {
			if( card.Suit == _cards[i].Suit ) {
				return false;
			}
		}
		
		return true;
	}
	
	public override GRCardData GetHighestCard( GRCardData card ) {
		// Reorders the list by rank, so the suit order is lost until the next Sort.
		_cards = _cards.OrderBy( c => c.Rank ).ToList();
		
		GRCardData highestCard = null;
		for( int i = 0 ; i < _cards.Count ; ++i ) {
			GRCardData currCard = _cards[i];
			
			if( currCard.IsSameOf( card ) ) {
				continue;
			}
			
			if( highestCard == null ) {
				highestCard = currCard;
			} else if( currCard.Rank > highestCard.Rank ) {
				highestCard = currCard;
			}
		}
		
		return highestCard;
	}
}
