/*
 * A same-suit run of cards. AddCard takes the suit from the first card and keeps the cards sorted
 * by rank; IsValidToAdd accepts a card of that suit one rank from any card already held,
 * IsCompleted means three or more cards and IsPartial exactly two. The remaining methods score the
 * run, find its highest card and compare it with another meld to filter duplicates.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class GRSequenceData : GRMeldData
{
	private GRCardData.CardSuit _suit;

	public GRSequenceData() : base(10)
	{
	}

	public override bool IsPartial
	{
		get
		{
			return _cards.Count == 2;
		}
	}

	public override bool IsCompleted
	{
		get
		{
			return _cards.Count >= 3;
		}
	}

	public override bool IsValidToAdd(GRCardData card, bool noComplete = true)
	{
		bool isValid = false;

		if (_cards.Count > 0)
		{
			if (_suit == card.Suit)
			{
				if (!Contains(card))
				{
					// With noComplete false the step is two ranks, so a card one gap away is
					// accepted, e.g. 5 next to a held 7.
					int factor = noComplete ? 1 : 2;

					for (int i = 0; i < _cards.Count; i++)
					{
						GRCardData containsCard = _cards[i];

						if ((int)containsCard.Rank + factor == (int)card.Rank)
						{
							return true;
						}

						if ((int)containsCard.Rank - factor == (int)card.Rank)
						{
							return true;
						}
					}
				}
			}
		}
		else
		{
			// An empty run accepts any card, whatever its suit.
			isValid = true;
		}

		return isValid;
	}

	private bool Contains(GRCardData card)
	{
		for (int i = 0; i < _cards.Count; i++)
		{
			GRCardData containsCard = _cards[i];
			if (containsCard.IsSameOf(card))
			{
				return true;
			}
		}
		return false;
	}

	public override void Sort()
	{
		_cards = _cards.OrderBy(card => card.Rank).ToList();
	}

	public override void AddCard(GRCardData card)
	{
		if (_suit == GRCardData.CardSuit.None)
		{
			_suit = card.Suit;
		}

		_cards.Add(card);

		Sort();
	}

	public override int GetPoints()
	{
		int points = 0;
		for (int i = 0; i < _cards.Count; i++)
		{
			points += _cards[i].points;
		}
		return points;
	}

	/// <summary>
	/// Returns 0 when the run without this card is still consecutive, e.g. 3,4,5,6 without 3 or
	/// without 6.
	/// </summary>
	public int GetBrokenSequencePoints(GRCardData card)
	{
		int points = GetPoints();

		List<GRCardData> cards = new List<GRCardData>(_cards);

		cards.Remove(card);

		bool isIntactSequence = IsSequence(cards);

		if (isIntactSequence)
		{
			points = 0;
		}
		else
		{
			points = GetUnmatchedCardsPoints();
		}

		return points;
	}

	private bool IsSequence(List<GRCardData> cards)
	{
		int last = 0;

		for (int i = 0; i < cards.Count; i++)
		{
			GRCardData card = cards[i];

			if (i == 0)
			{
				last = (int)card.Rank;
			}
			else
			{
				if (last + 1 == (int)card.Rank)
				{
					last = (int)card.Rank;
				}
				else
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Sums the points of the cards that break the run of consecutive ranks
	/// </summary>
	/// <returns>The unmatched cards points.</returns>
	private int GetUnmatchedCardsPoints()
	{
		int points = 0;

		int last = 0;

		for (int i = 0; i < _cards.Count; i++)
		{
			GRCardData card = _cards[i];

			if (i == 0)
			{
				last = (int)card.Rank;
			}
			else
			{
				// last moves only on consecutive cards, so after a gap every later card is
				// counted: ranks 3,4,7,8 add the points of both 7 and 8.
				if (last + 1 == (int)card.Rank)
				{
					last = (int)card.Rank;
				}
				else
				{
					points += card.points;
				}
			}
		}

		return points;
	}

	public override GRCardData GetHighestCard(GRCardData card)
	{
		// Reorders _cards by rank as a side effect; the passed card is skipped, and null is
		// returned when no other card is held.
		_cards = _cards.OrderBy(c => c.Rank).ToList();

		GRCardData highestCard = null;

		for (int i = 0; i < _cards.Count; i++)
		{
			GRCardData containsCard = _cards[i];

			if (containsCard.IsSameOf(card))
			{
				continue;
			}

			if (highestCard == null)
			{
				highestCard = containsCard;
			}
			else if (containsCard.Rank > highestCard.Rank)
			{
				highestCard = containsCard;
			}
		}

		return highestCard;
	}

	public override bool IsSameOf(GRMeldData other)
	{
		// Equal-sized melds match only when their sorted cards match one by one; otherwise any
		// shared card counts as a match. Both melds are re-sorted first.
		if (other.Cards.Count == _cards.Count)
		{
			// Sort to be compared
			Sort();
			other.Sort();

			int index = 0;

			for (int i = 0; i < _cards.Count; i++)
			{
				if(!_cards[index].IsSameOf(other.Cards[index]))
				{
					return false;
				}
				index++;
			}
			return true;
		}
		else
		{
			for (int i = 0; i < _cards.Count; i++)
			{
				GRCardData card = _cards[i];
				if(other.Cards.Contains(card))
				{
					return true;
				}
			}
		}

		return false;
	}
}
