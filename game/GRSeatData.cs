/*
 * Keeps one player's hand, round history and the split of that hand into melds and deadwood.
 * UpdateMeldsAndDeadwood searches per-suit runs and same-rank groups, lets complete runs claim
 * cards first, may move a run card into a pair when that scores better, and fills melds,
 * partialMelds, allDeadWood and singleDeadWood. UpdateDrawResult reads allDeadWood, so it must
 * follow that update; CanKnock then reads drawResult. Round entries accumulate in roundsScores
 * until ResetScores, while Reset clears only hand state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class GRSeatData
{
	/// <summary>
	/// The pile gets a back-reference to this seat; nextSeat is left for the caller to link.
	/// </summary>
	public GRSeatData(GRBasePlayer player)
	{
		this.player = player;
		cardsPile = new GRCardsPileData();
		cardsPile.seat = this;
		allDeadWood = new GRDeadwoodData();
		singleDeadWood = new GRDeadwoodData();
		melds = new List<GRMeldData>();
		partialMelds = new List<GRMeldData>();
	}

	/// <summary>
	/// Leaves roundsScores untouched, so scores carry across hands until ResetScores.
	/// </summary>
	public void Reset()
	{
		cardsPile.Reset();
		singleDeadWood.Reset();
		allDeadWood.Reset();
		melds.Clear();
		partialMelds.Clear();
	}

	public void ResetScores()
	{
		roundsScores.Clear();
	}

	public void UpdateMeldsAndDeadwood()
	{
		singleDeadWood.Reset();
		allDeadWood.Reset();
		melds.Clear();
		partialMelds.Clear();

		if (cardsPile.cards.Count > 0)
		{
			List<GRCardData> cards = new List<GRCardData>(cardsPile.cards);

			// Runs and groups are first searched independently on the whole hand, so one card may
			// sit in both.
			List<GRSequenceData> sequences = GetCompleteSequences(cards);
			List<GRGroupData> groups = GetCompleteGroups(cards);

			// Runs take priority: cards used by a complete run are dropped from the leftovers
			// before groups are searched again among them.
			List<GRCardData> cardsLeftOver = new List<GRCardData>(cards);

			for (int j = 0; j < cards.Count; j++)
			{
				GRCardData card = cards[j];

				for (int i = 0; i < sequences.Count; i++)
				{
					GRMeldData seq = sequences[i];

					if (seq.Cards.Contains(card))
					{
						cardsLeftOver.Remove(card);
					}
				}
			}

			List<GRGroupData> groupsOfLeftOvers = GetCompleteGroups(cardsLeftOver);
			// Passing false yields pairs over the whole hand, run cards included, so a pair can
			// compete for a run card below.
			List<GRGroupData> partialGroups = GetCompleteGroups(cards, false);

			// Higher-scoring pairs get first pick of a run card.
			partialGroups = partialGroups.OrderByDescending(group => group.GetPoints()).ToList();

			for (int j = 0; j < partialGroups.Count; j++)
			{
				GRGroupData partialGroup = partialGroups[j];

				// The Contains check ends the run scan once this pair was completed and moved out;
				// the break only leaves the card loop.
				for (int i = 0; i < sequences.Count && partialGroups.Contains(partialGroup); i++)
				{
					GRSequenceData sequence = sequences[i];

					for (int m = 0; m < sequence.Cards.Count; m++)
					{
						GRCardData card = sequence.Cards[m];

						if (partialGroup.IsValidToAdd(card))
						{
							int sequencePoints = sequence.GetBrokenSequencePoints(card);
							int groupPoints = partialGroup.GetPoints();

							// A run card moves only if the points its run loses are below the
							// pair's points; e.g. the end card of a four-card run leaves the rest
							// consecutive, which GetBrokenSequencePoints scores 0, so any pair
							// worth points takes it.
							if (sequencePoints < groupPoints)
							{
								sequence.Cards.Remove(card);
								partialGroup.AddCard(card);

								partialGroups.Remove(partialGroup);
								groupsOfLeftOvers.Add(partialGroup);
								// The group is complete: the next partial group now sits at j.
								j--;
								break;
							}
						}
					}
				}
			}

			// Recalculate Left Over Cards
			for (int j = 0; j < cards.Count; j++)
			{
				GRCardData card = cards[j];

				for (int i = 0; i < sequences.Count; i++)
				{
					GRMeldData seq = sequences[i];

					if (seq.Cards.Contains(card))
					{
						cardsLeftOver.Remove(card);
					}
				}

				// Cards now in a pair promoted to a complete group also leave the leftovers.
				for (int i = 0; i < groupsOfLeftOvers.Count; i++)
				{
					GRMeldData group = groupsOfLeftOvers[i];

					if (group.Cards.Contains(card))
					{
						cardsLeftOver.Remove(card);
					}
				}
			}

			// Two-card runs are sought only among cards outside every complete meld.
			List<GRSequenceData> partialSequences = GetCompleteSequences(cardsLeftOver, false);

			// melds lists complete runs then complete groups; partialMelds lists two-card runs
			// then the pairs that were not completed.
			for (int i = 0; i < sequences.Count; i++)
			{
				melds.Add(sequences[i]);
			}

			for (int i = 0; i < groupsOfLeftOvers.Count; i++)
			{
				melds.Add(groupsOfLeftOvers[i]);
			}

			for (int i = 0; i < partialSequences.Count; i++)
			{
				partialMelds.Add(partialSequences[i]);
			}

			for (int i = 0; i < partialGroups.Count; i++)
			{
				partialMelds.Add(partialGroups[i]);
			}

			// allDeadWood first takes every hand card outside the final runs and groups.
			for (int l = 0; l < cardsPile.cards.Count; l++)
			{
				GRCardData card = cardsPile.cards[l];

				bool used = false;

				for (int o = 0; o < sequences.Count; o++)
				{
					GRSequenceData seq = sequences[o];

					if (seq.Cards.Contains(card))
					{
						used = true;
					}
				}

				for (int o = 0; o < groupsOfLeftOvers.Count; o++)
				{
					GRGroupData group = groupsOfLeftOvers[o];

					if (group.Cards.Contains(card))
					{
						used = true;
					}
				}

				if (!used)
				{
					allDeadWood.AddCard(card);
				}

				used = false;
			}

			// singleDeadWood is stricter: a card qualifies only if it is in no run, no group from
			// the first whole-hand search, no two-card run and no remaining pair.
			for (int l = 0; l < cardsPile.cards.Count; l++)
			{
				GRCardData card = cardsPile.cards[l];

				bool used = false;

				for (int o = 0; o < sequences.Count; o++)
				{
					GRSequenceData seq = sequences[o];

					if (seq.Cards.Contains(card))
					{
						used = true;
					}
				}

				for (int o = 0; o < groups.Count; o++)
				{
					GRGroupData group = groups[o];

					if (group.Cards.Contains(card))
					{
						used = true;
					}
				}

				for (int o = 0; o < partialSequences.Count; o++)
				{
					GRSequenceData seq = partialSequences[o];

					if (seq.Cards.Contains(card))
					{
						used = true;
					}
				}

				for (int o = 0; o < partialGroups.Count; o++)
				{
					GRGroupData group = partialGroups[o];

					if (group.Cards.Contains(card))
					{
						used = true;
					}
				}

				if (!used)
				{
					singleDeadWood.AddCard(card);
				}
			}

			for (int i = 0; i < singleDeadWood.Cards.Count; i++)
			{
				GRCardData card = singleDeadWood.Cards[i];
				allDeadWood.AddCard(card);
			}
		}
	}

	public void UpdateDrawResult()
	{
		// Result comes from deadwood count and points: 0 cards gives BigGin, 1 card gives Gin,
		// otherwise Knock if deadwood minus its highest card (not lastFromDiscard) is at most 10.
		drawResult = GinRummyLogic.Result.None;

		if (allDeadWood.Count == 0)
		{
			drawResult = GinRummyLogic.Result.BigGin;
		}
		else if (allDeadWood.Count == 1)
		{
			drawResult = GinRummyLogic.Result.Gin;
		}
		else
		{
			GRCardData card = allDeadWood.GetHighestCard(lastFromDiscard);

			// Example: deadwood worth 17 whose highest card is worth 8 leaves 9, so Knock; had
			// that card been worth 5, 12 remains and the result stays None.
			if (allDeadWood.GetPoints() - card.points <= 10)
			{
				drawResult = GinRummyLogic.Result.Knock;
			}
		}
	}

	/// <summary>
	/// Cards are split by suit and sorted by rank, and runs are gathered suit by suit in the order
	/// diamonds, hearts, clubs, spades; complete false returns two-card runs instead.
	/// </summary>
	private List<GRSequenceData> GetCompleteSequences(List<GRCardData> cards, bool complete = true)
	{
		List<GRSequenceData> sequences = new List<GRSequenceData>();

		List<GRCardData> cardsDiamonds = cards.FindAll(c => c.Suit == GRCardData.CardSuit.Diamonds).OrderBy(c => c.Rank).ToList();
		List<GRCardData> cardsHearts = cards.FindAll(c => c.Suit == GRCardData.CardSuit.Hearts).OrderBy(c => c.Rank).ToList();
		List<GRCardData> cardsClubs = cards.FindAll(c => c.Suit == GRCardData.CardSuit.Clubs).OrderBy(c => c.Rank).ToList();
		List<GRCardData> cardsSpades = cards.FindAll(c => c.Suit == GRCardData.CardSuit.Spades).OrderBy(c => c.Rank).ToList();

		AddSequences(GetSequences(cardsDiamonds, complete), sequences);
		AddSequences(GetSequences(cardsHearts, complete), sequences);
		AddSequences(GetSequences(cardsClubs, complete), sequences);
		AddSequences(GetSequences(cardsSpades, complete), sequences);

		return sequences;
	}

	private void AddSequences(List<GRSequenceData> sequences, List<GRSequenceData> listOfSequences)
	{
		sequences.ForEach(sequence =>
		{
			listOfSequences.Add(sequence);
		});
	}

	/// <summary>
	/// Each card seeds a candidate, and one pass over the rank-sorted cards adds any card one rank
	/// from a card already held; e.g. suit cards 4,5,6,9 seeded with 4 grow to 4,5,6, while 9 stays
	/// alone.
	/// </summary>
	private List<GRSequenceData> GetSequences(List<GRCardData> cards, bool complete = true)
	{
		List<GRSequenceData> sequences = new List<GRSequenceData>();

		for (int j = 0; j < cards.Count; j++)
		{
			GRCardData initCard = cards[j];
			GRSequenceData initSequence = new GRSequenceData();
			initSequence.AddCard(initCard);

			for (int i = 0; i < cards.Count; i++)
			{
				GRCardData card = cards[i];

				if (!card.IsSameOf(initCard))
				{
					if (initSequence.IsValidToAdd(card))
					{
						initSequence.AddCard(card);
					}
				}
			}


			// A candidate is kept when its size fits the request and ContainsSequence finds no
			// kept run equal to it or, if the lengths differ, sharing a card with it.
			if( complete && initSequence.IsCompleted || !complete && initSequence.IsPartial)
			{
				if( !ContainsSequence(sequences, initSequence) )
				{
					sequences.Add(initSequence);
				}
			}
		}

		return sequences;
	}

	/// <summary>
	/// Cards are bucketed by rank and groups are collected per bucket; complete is handed on to
	/// GetGroups and to the group's IsValidToAdd.
	/// </summary>
	private List<GRGroupData> GetCompleteGroups(List<GRCardData> cards, bool complete = true)
	{
		List<GRGroupData> groups = new List<GRGroupData>();

		Dictionary<GRCardData.CardRank, List<GRCardData>> cardByGroups = GetCardsGroupByRank(cards);

		foreach (KeyValuePair<GRCardData.CardRank, List<GRCardData>> entry in cardByGroups)
		{
			AddGroups(GetGroups(entry.Value, complete), groups);
		}

		return groups;
	}

	private void AddGroups(List<GRGroupData> groups, List<GRGroupData> listOfGroups)
	{
		groups.ForEach(group =>
		{
			listOfGroups.Add(group);
		});
	}

	/// <summary>
	/// Mirrors GetSequences: each card seeds a group, accepted same-rank cards join it, and
	/// ContainsGroup, through the group's IsSameOf, filters duplicates.
	/// </summary>
	private List<GRGroupData> GetGroups(List<GRCardData> cards, bool complete = true)
	{
		List<GRGroupData> groups = new List<GRGroupData>();

		for (int j = 0; j < cards.Count; j++)
		{
			GRCardData initCard = cards[j];
			GRGroupData initGroup = new GRGroupData();
			initGroup.AddCard(initCard);

			for (int i = 0; i < cards.Count; i++)
			{
				GRCardData card = cards[i];

				if (!card.IsSameOf(initCard))
				{
					if (initGroup.IsValidToAdd(card, complete))
					{
						initGroup.AddCard(card);
					}
				}
			}

			if( complete && initGroup.IsCompleted || !complete && initGroup.IsPartial)
			{
				if( !ContainsGroup(groups, initGroup) )
				{
					groups.Add(initGroup);
				}
			}
		}

		return groups;
	}

	private bool ContainsGroup(List<GRGroupData> groups, GRMeldData group)
	{
		for (int i = 0; i < groups.Count; i++)
		{
			GRGroupData containsGroup = groups[i];

			if (containsGroup.IsSameOf(group))
			{
				return true;
			}
		}

		return false;
	}

	private bool ContainsSequence(List<GRSequenceData> sequences, GRMeldData sequence)
	{
		for (int i = 0; i < sequences.Count; i++)
		{
			GRSequenceData containsSequence = sequences[i];

			if (containsSequence.IsSameOf(sequence))
			{
				return true;
			}
		}

		return false;
	}

	private Dictionary<GRCardData.CardRank, List<GRCardData>> GetCardsGroupByRank(List<GRCardData> cards)
	{
		Dictionary<GRCardData.CardRank, List<GRCardData>> cardByGroups = new Dictionary<GRCardData.CardRank, List<GRCardData>>();

		for (int i = 0; i < cards.Count; i++)
		{
			GRCardData card = cards[i];

			if (!cardByGroups.ContainsKey(card.Rank))
			{
				List<GRCardData> newGroup = new List<GRCardData>();
				newGroup.Add(card);
				cardByGroups.Add(card.Rank, newGroup);
			}
			else if (cardByGroups.ContainsKey(card.Rank))
			{
				cardByGroups[card.Rank].Add(card);
			}
		}

		return cardByGroups;
	}

	public void AddRoundResult(GRRoundScoreData.RoundResult roundResult, int score, int bonus)
	{
		roundsScores.Add(new GRRoundScoreData(roundResult, score, bonus));
	}

	/// <summary>
	/// Sums score plus bonus of every round; line bonuses are counted by GetTotalLineBonusPoints.
	/// </summary>
	public int GetTotalRoundsPoints()
	{
		int total = 0;

		for (int i = 0; i < roundsScores.Count; i++)
		{
			GRRoundScoreData roundsScore = roundsScores[i];
			total += roundsScore.total;
		}

		return total;
	}

	/// <summary>
	/// Adds LINE_BONUS per Won round, so Undercut counts but None and Tie do not; three rounds with
	/// two wins give twice LINE_BONUS.
	/// </summary>
	public int GetTotalLineBonusPoints()
	{
		int total = 0;

		for (int i = 0; i < roundsScores.Count; i++)
		{
			if( roundsScores[i].Won )
			{
				total += GRConstants.LINE_BONUS;
			}
		}

		return total;
	}

	public GRRoundScoreData GetLastScore()
    {
        if (roundsScores.Count > 0)
        {
            return roundsScores[roundsScores.Count - 1];
        }
        UnityEngine.Debug.Log("roundsScores: " + roundsScores.Count);
        return roundsScores[0];
	}

	/// <summary>
	/// BigGin does not count as able to knock here.
	/// </summary>
	public bool CanKnock()
	{
		return drawResult == GinRummyLogic.Result.Knock || drawResult == GinRummyLogic.Result.Gin;
	}

	public GRBasePlayer player;

	public List<GRRoundScoreData> roundsScores = new List<GRRoundScoreData>();

	public GRCardsPileData cardsPile;

	/// <summary>
	/// The opponent's seat, which GinRummyLogic scores this seat against.
	/// </summary>
	public GRSeatData nextSeat;

	public List<GRMeldData> melds;

	public List<GRMeldData> partialMelds;

	public GRDeadwoodData allDeadWood;

	public GRDeadwoodData singleDeadWood;

	public GinRummyLogic.Result drawResult;

	/// <summary>
	/// Read by GinRummyLogic.UpdateRoundResult; not set in this class.
	/// </summary>
	public GinRummyLogic.Result discardResult;

	/// <summary>
	/// Skipped when UpdateDrawResult picks the highest deadwood card.
	/// </summary>
	public GRCardData lastFromDiscard;
}
