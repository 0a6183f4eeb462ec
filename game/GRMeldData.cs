/*
 * Abstract base for melds. It owns the card list and supplies defaults that subclasses override:
 * not partial, not complete, accepts no card, zero points, no highest card, never equal. Only the
 * capacity constructor creates _cards, and the parameterless one leaves it null, so Cards and
 * ToString need a subclass that calls base(maxCards).
 */
using System.Collections.Generic;

using UnityEngine;

public abstract class GRMeldData {
	protected List<GRCardData> _cards;
	
	public GRMeldData() {
	}
	
	public GRMeldData( int maxCards ) {
		_cards = new List<GRCardData>( maxCards );
	}
	
	public virtual bool IsPartial {
		get { return false; }
	}
 
	public virtual bool IsCompleted {
		get { return false; }
	}
	
	public virtual List<GRCardData> Cards {
		get { return _cards; }
	}
	
	public virtual bool IsValidToAdd( GRCardData card, bool noComplete = true ) {
		return false;
	}

	public virtual void Sort() {
	}
	
	public virtual void AddCard( GRCardData card ) {
	}
	
	public virtual int GetPoints() {
		return 0;
	}
	
	public virtual GRCardData GetHighestCard( GRCardData card ) {
		return null;
	}

	public virtual bool IsSameOf( GRMeldData other ) {
		return false;
	}
	
	public override string ToString() {
		string cardsStr = string.Empty;
		for( int i = 0 ; i < _cards.Count ; ++i ) {
			cardsStr += _cards[i].ToString() + System.Environment.NewLine;
		}
		
		return string.Format( "[GRMeldData: IsPartial={0}, IsCompleted={1}, Cards={2}]", IsPartial, IsCompleted, cardsStr );
	}
}
