/// <summary>
/// Holds one card's suit and rank, which only the two-argument constructor and Clone set, plus a
/// public point value. Jack, Queen and King score MAX_POINTS, and every other rank scores its enum
/// number, so Ace is 1 and Nine is 9. The parameterless constructor leaves None, None and 0.
/// IsSameOf matches suit and rank, not the reference.
/// </summary>
public class GRCardData {    
	public const int MAX_POINTS = 10;
	
	public enum CardRank {
		None = 0,
		Ace = 1,
		Two = 2,
		Three = 3,
		Four = 4,
		Five = 5,
		Six = 6,
		Seven = 7,
		Eight = 8,
		Nine = 9,
		Ten = 10,
		Jack = 11,
		Queen = 12,
		King = 13,
		Count = 14
	}
	
	public enum CardSuit {
		None = 0,
		Hearts = 1,
		Spades = 2,
		Diamonds = 3,
		Clubs = 4,
		Count = 5
	}
	
	private CardSuit _suit;
	private CardRank _rank;
	public int points;
	
	public GRCardsPileData parentPile;
	
	public GRCardData() {
	}
    
	public GRCardData( CardSuit suit, CardRank rank ) {
		_suit = suit;
		_rank = rank;
		
		if( _rank == CardRank.Jack || _rank == CardRank.Queen || _rank == CardRank.King ) {
			points = MAX_POINTS;
		} else {
			points = (int)rank;
		}
	}
	
	public CardSuit Suit {
		get { return _suit; }
	}
	
	public CardRank Rank {
		get { return _rank; }
	}
	
	/// <summary>
	/// Builds with the empty constructor and copies suit, rank and points but not parentPile, so
	/// the clone belongs to no pile until one adds it.
	/// </summary>
	public GRCardData Clone() {
		GRCardData clonedCard = new GRCardData();
		clonedCard._suit = _suit;
		clonedCard._rank = _rank;
		clonedCard.points = points;
		
		return clonedCard;
	}
	
	public bool IsSameOf( GRCardData other ) {
		if( other == null ) {
			return false;
		}
	
		return( _suit == other._suit && _rank == other._rank );
	}
		
	public override string ToString() {
		return string.Format( "[VHDeckData]: {0}, {1}", _suit.ToString(), Rank.ToString() );
	}
}
