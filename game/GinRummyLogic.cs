/*
 * Shared game state for a two-player gin rummy match: the deck, discard pile, seats, the seat to
 * act and the last round winner. Initialize must supply the seats before StartNewGame,
 * StartNewHand or ResetSeats is called. At the end of a hand UpdateRoundResult scores it from the
 * current seat's discardResult and both seats' deadwood, records a round entry for each seat, and
 * sets winnerSeat and isEndOfGame, which GetScorePopupTitle then reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class GinRummyLogic
{
	public const int NUMBER_OF_PLAYERS = 2;

	public const int INITIAL_DEAL_CARDS = 20;

	public const int END_OF_GAME_MAX_SCORE = 100;

	public enum Result
	{
		None,
		Knock,
		Gin,
		BigGin,
		Tie
	}	

	private static GinRummyLogic _instance = null;
	public static GinRummyLogic Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GinRummyLogic();
			}
			return _instance;
		}
	}

	public GRSeatData currentSeat;

	public bool isHandFinished = false;

	public bool isEndOfGame = false;

	public GRSeatData winnerSeat;

	public List<GRSeatData> seats;

	public bool isFirstRoundTrick;

	public GRDeckData deck;

	public GRCardsPileData discardPile;

	private GinRummyLogic()
	{
		deck = new GRDeckData();
		discardPile = new GRCardsPileData();
	}

	public void Initialize(List<GRSeatData> seats)
	{
		this.seats = seats;
	}

	public void StartNewHand()
	{
		// Ladies and Gentlemen.... Shuffle the Deck.
		deck.Reset();
		deck.Shuffle();
		discardPile.Reset();

		// Reset seats
		ResetSeats();

		isFirstRoundTrick = true;

		// The previous hand's winner starts; after StartNewGame clears winnerSeat, a random seat
		// starts.
		currentSeat = winnerSeat != null ? winnerSeat : GetRandomSeat();
		isHandFinished = false;
	}

	public void DealDeckCardToSeat(GRSeatData seat)
	{
		seat.cardsPile.AddCard(deck.GetTopCard(true), true);
	}

	public void DealDeckCardToDiscardPile()
	{
		discardPile.AddCard(deck.GetTopCard(true), true);
	}

	/// <summary>
	/// Starts a new game.
	/// </summary>
	public void StartNewGame()
	{
		for (int i = 0; i < seats.Count; i++)
		{
			GRSeatData seat = seats[i];
			seat.ResetScores();
		}

		winnerSeat = null;
		isEndOfGame = false;
	}

	/// <summary>
	/// Reset all seats
	/// </summary>
	public void ResetSeats()
	{
		for (int i = 0; i < seats.Count; i++)
		{
			GRSeatData seat = seats[i];
			seat.Reset();
		}
	}

	/// <summary>
	/// Scores against currentSeat.nextSeat using both seats' allDeadWood points, so both seats'
	/// melds and deadwood must be up to date first.
	/// </summary>
	public void UpdateRoundResult()
	{
		isHandFinished = true;

		bool isKnock = currentSeat.discardResult == GinRummyLogic.Result.Knock;
		int score = 0;
		int currentSeatPoints = currentSeat.allDeadWood.GetPoints();
		int nextSeatPoints = currentSeat.nextSeat.allDeadWood.GetPoints();

		winnerSeat = currentSeat;

        if (isKnock)
        {
            // A knock that does not beat the opponent's deadwood is undercut, equal points
            // included: knocker 8, opponent 5 gives the opponent Undercut with score 3 plus
            // UNDERCUT_BONUS and makes it the winner; knocker 8, opponent 20 gives the knocker
            // Knock with score 12.
            if (currentSeatPoints >= nextSeatPoints)
            {
                score = currentSeatPoints - nextSeatPoints;
                currentSeat.AddRoundResult(GRRoundScoreData.RoundResult.None, 0, 0);
                currentSeat.nextSeat.AddRoundResult(GRRoundScoreData.RoundResult.Undercut, score, GRConstants.UNDERCUT_BONUS);
                winnerSeat = currentSeat.nextSeat;
            }
            else
            {
                score = nextSeatPoints - currentSeatPoints;
                currentSeat.AddRoundResult(GRRoundScoreData.RoundResult.Knock, score, 0);
                currentSeat.nextSeat.AddRoundResult(GRRoundScoreData.RoundResult.None, 0, 0);
            }
        }
        else
        {
            score = nextSeatPoints - currentSeatPoints;

            switch (currentSeat.discardResult)
            {
                case GinRummyLogic.Result.BigGin:
                    currentSeat.AddRoundResult(GRRoundScoreData.RoundResult.BigGin, score, GRConstants.BIG_GIN_BONUS);
                    currentSeat.nextSeat.AddRoundResult(GRRoundScoreData.RoundResult.None, 0, 0);
                    break;
                // Gin scores the opponent's whole deadwood, not the difference computed above.
                case GinRummyLogic.Result.Gin:
                    score = currentSeat.nextSeat.allDeadWood.GetPoints();
                    currentSeat.AddRoundResult(GRRoundScoreData.RoundResult.Gin, score, GRConstants.GIN_BONUS);
                    currentSeat.nextSeat.AddRoundResult(GRRoundScoreData.RoundResult.None, 0, 0);
                    break;
                // On a tie both seats get a Tie entry and winnerSeat stays the current seat.
                case GinRummyLogic.Result.Tie:
                    currentSeat.AddRoundResult(GRRoundScoreData.RoundResult.Tie, 0, 0);
                    currentSeat.nextSeat.AddRoundResult(GRRoundScoreData.RoundResult.Tie, 0, 0);
                    break;
            }
        }

		CheckForEndOfGame();
	}

	/// <summary>
	/// The game ends only when the winner's running total, score plus bonus without line bonuses,
	/// reaches END_OF_GAME_MAX_SCORE while the totals differ; 104 against 60 ends it, while equal
	/// totals leave isEndOfGame as it was.
	/// </summary>
	private void CheckForEndOfGame()
	{
		int winnerPoints = winnerSeat.GetTotalRoundsPoints ();
		int loserPoints = winnerSeat.nextSeat.GetTotalRoundsPoints ();

		if (winnerPoints != loserPoints)
		{
			isEndOfGame = (winnerSeat.GetTotalRoundsPoints() >= GinRummyLogic.END_OF_GAME_MAX_SCORE);
		}
	}

	/// <summary>
	/// Builds the result heading and, as a side effect, plays the win sound when winnerSeat holds a
	/// GRPlayer and the lose sound otherwise, except for a tie round before the end of the game,
	/// which plays nothing. The verb is WIN for a GRPlayer and WINS otherwise, e.g. name WINS THIS
	/// ROUND.
	/// </summary>
	public string GetScorePopupTitle()
	{
		string titleText = string.Empty;
		string target = isEndOfGame ? "THIS GAME" : "THIS ROUND";
		string plural = (winnerSeat.player is GRPlayer) ? "WIN" : "WINS";
		string winnerName = winnerSeat.player.seat.playerName;

		if (isEndOfGame)
		{
			if (winnerSeat.player is GRPlayer)
			{
				F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/win_game", F2USoundChannel.Priorities.Normal, null);
			}
			else
			{
				F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/lose", F2USoundChannel.Priorities.Normal, null);
			}

			titleText = winnerName + " " + plural + " " + target;
		}
		else
		{
			// Tie is checked only mid-game, from the winner's latest round entry.
			GRRoundScoreData.RoundResult result = winnerSeat.GetLastScore().roundResult;
			
			if (result == GRRoundScoreData.RoundResult.Tie)
			{
				titleText = "TIE ROUND";
			}
			else
			{
				if (winnerSeat.player is GRPlayer)
				{
					F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/win_game", F2USoundChannel.Priorities.Normal, null);
				}
				else
				{
					F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/lose", F2USoundChannel.Priorities.Normal, null);
				}

				titleText = winnerName + " " + plural + " " + target;
			}
		}

		return titleText;
	}

    private GRSeatData GetRandomSeat()
	{
		int index = 0;

		// Random.Range with integer bounds excludes the maximum, so index is 0 or 1.
		index = Random.Range(0, GinRummyLogic.NUMBER_OF_PLAYERS);

		if (index > 1)
		{
			index--;
		}

		return seats[index];
	}
}
