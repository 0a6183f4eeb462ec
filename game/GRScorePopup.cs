/*
 * Fills in a two-seat score popup, one human seat and one bot seat, from GinRummyLogic's winner
 * seat and the seat after it. Labels and buttons are looked up by child name under _scorePopup
 * once, on the first call to UpdateData or UpdateButtonActions, and isFinalScore decides which
 * child names are used. UpdateData sets the title and player names, then clears and refills the
 * per-round rows, writes the round totals and, in final mode, the line bonus, game bonus and grand
 * total columns. The rows are the GRRoundScore components under this object, and when there are
 * more rounds than rows only the latest rounds are shown.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class GRScorePopup : MonoBehaviour {

	/// <summary>
	/// Selects the final layout, which adds bonus and grand total labels and uses one new-game
	/// button. It is read when Initialize runs, which happens only once, so set it before the first
	/// UpdateData or UpdateButtonActions call.
	/// </summary>
	public bool isFinalScore = false;
	
	/// <summary>
	/// Row slots collected once during initialization; their count limits how many rounds can be
	/// shown at the same time.
	/// </summary>
	private List<GRRoundScore> _roundScores;
	
	private bool _isInitialized;

	#region F2UText Fields

	private F2UText _titleText;
	private F2UText _roundText;
	private F2UText _totalText;
	private F2UText _playerNameText;
	private F2UText _playerScoreText;
	private F2UText _playerBonusText;
	private F2UText _playerTotalText;
	private F2UText _botNameText;
	private F2UText _botScoreText;
	private F2UText _botBonusText;
	private F2UText _botTotalText;

	/// <summary>
	/// Assigned only in the non-final layout; in final mode it stays null and UpdateButtonActions
	/// does not touch it.
	/// </summary>
	private F2UUIBaseButton _nextRoundButton;

	private F2UUIBaseButton _resetScoresButton;

	private F2UText _gameBonusText;
	private F2UText _lineBonusText;
	private F2UText _grandTotalText;
	
	private F2UText _playerGameBonusText;
	private F2UText _playerLineBonusText;
	private F2UText _playerGrandTotalText;
	
	private F2UText _botGameBonusText;
	private F2UText _botLineBonusText;
	private F2UText _botGrandTotalText;

	#endregion
	
	#region Initializig Methods
	
	/// <summary>
	/// Root under which every label and button is searched by name; it must be set before the first
	/// initialization.
	/// </summary>
	[SerializeField]
	public Transform _scorePopup;
	
	/// <summary>
	/// Looks up every child by name, then writes the caption defaults into the labels it just found
	/// and collects the row slots. Both layouts share the name and total lookups, but their score
	/// and bonus captions come from different child names.
	/// </summary>
	private void Initialize() {
		_titleText 		= F2UUIUtils.Find<F2UText>("title_text",_scorePopup.transform);
		_roundText 		= F2UUIUtils.Find<F2UText>("round_text_guide",_scorePopup.transform);
		_totalText 		= F2UUIUtils.Find<F2UText>("total_text_guide",_scorePopup.transform);
		if ( isFinalScore ) {
			_gameBonusText 			= F2UUIUtils.Find<F2UText>("game_bonus",_scorePopup.transform);
			_lineBonusText 			= F2UUIUtils.Find<F2UText>("line_bonus",_scorePopup.transform);
			_grandTotalText 		= F2UUIUtils.Find<F2UText>("grand_totals",_scorePopup.transform);
			_playerNameText 		= F2UUIUtils.Find<F2UText>("player_1_name",_scorePopup.transform);
			_playerScoreText 		= F2UUIUtils.Find<F2UText>("player_1_score_guide",_scorePopup.transform);
			_playerBonusText 		= F2UUIUtils.Find<F2UText>("player_1_bonus_guide",_scorePopup.transform);
			_playerTotalText 		= F2UUIUtils.Find<F2UText>("player_1_number_text",_scorePopup.transform);
			_botNameText 			= F2UUIUtils.Find<F2UText>("player_2_name",_scorePopup.transform);
			_botScoreText 			= F2UUIUtils.Find<F2UText>("player_2_score_guide",_scorePopup.transform);
			_botBonusText 			= F2UUIUtils.Find<F2UText>("player_2_bonus_guide",_scorePopup.transform);
			_botTotalText 			= F2UUIUtils.Find<F2UText>("player_3_number_text",_scorePopup.transform);
			_playerGameBonusText 	= F2UUIUtils.Find<F2UText>("game_bonus_a",_scorePopup.transform);
			_playerLineBonusText 	= F2UUIUtils.Find<F2UText>("line_bonus_a",_scorePopup.transform);
			_playerGrandTotalText 	= F2UUIUtils.Find<F2UText>("grand_total_a",_scorePopup.transform);
			_botGameBonusText 		= F2UUIUtils.Find<F2UText>("game_bonus_b",_scorePopup.transform);
			_botLineBonusText 		= F2UUIUtils.Find<F2UText>("line_bonus_b",_scorePopup.transform);
			_botGrandTotalText 		= F2UUIUtils.Find<F2UText>("grand_total_b",_scorePopup.transform);
			
			// In the final layout the child named "resume_button" becomes the new-game button, not
			// a next-round button.
			_resetScoresButton 		= F2UUIUtils.Find<F2UUIAnimatedButton>("resume_button",_scorePopup.transform);
		}
		else {
			_playerNameText 		= F2UUIUtils.Find<F2UText>("player_1_name",_scorePopup.transform);
			_playerScoreText 		= F2UUIUtils.Find<F2UText>("player_1_text_guide",_scorePopup.transform);
			_playerBonusText 		= F2UUIUtils.Find<F2UText>("player_2_text_guide",_scorePopup.transform);
			_playerTotalText 		= F2UUIUtils.Find<F2UText>("player_1_number_text",_scorePopup.transform);
			_botNameText 			= F2UUIUtils.Find<F2UText>("player_2_name",_scorePopup.transform);
			_botScoreText 			= F2UUIUtils.Find<F2UText>("player_3_text_guide",_scorePopup.transform);
			_botBonusText 			= F2UUIUtils.Find<F2UText>("player_4_text_guide",_scorePopup.transform);
			_botTotalText 			= F2UUIUtils.Find<F2UText>("player_3_number_text",_scorePopup.transform);
			
			_resetScoresButton 		= F2UUIUtils.Find<F2UUIAnimatedButton>("reset_button",_scorePopup.transform);
			_nextRoundButton 		= F2UUIUtils.Find<F2UUIAnimatedButton>("resume_button",_scorePopup.transform);
		}
		
		InitializeDefaults();
		InitializeRoundScores();
		_isInitialized = true;
	}
	
	/// <summary>
	/// Static captions; the bonus captions are set only in final mode because only that branch of
	/// Initialize looks up those labels.
	/// </summary>
	private void InitializeDefaults() {
		_roundText.Text  			= "ROUND";
		_totalText.Text 			= "TOTAL";
		_playerScoreText.Text		= "SCORE";
		_playerBonusText.Text		= "BONUS";
		_botScoreText.Text 			= "SCORE";
		_botBonusText.Text 			= "BONUS";
		if ( isFinalScore ) {
			_gameBonusText.Text 	= "GAME BONUS";
			_lineBonusText.Text 	= "LINE BONUS";
			_grandTotalText.Text 	= "GRAND TOTAL";
		}
	}
	
	private void InitializeRoundScores() {
		// Passing true includes inactive rows, which matters because ResetScores deactivates them;
		// child order sets the slot order.
		_roundScores = transform.GetComponentsInChildren<GRRoundScore>(true).ToList();
	}
	
	#endregion
	
	#region Updating Methods
	
	private void SetPlayersNames(string playerName, string botName) {
		_playerNameText.Text = playerName;
		_botNameText.Text = botName;
	}
	
	private void SetTitle(string text) {
		_titleText.Text = text;
	}
	
	/// <summary>
	/// Public entry point; it initializes on first use, so it can be the first call made on the
	/// popup.
	/// </summary>
	public void UpdateData() {
		if ( !_isInitialized ) {
			Initialize();
		}
		SetTitle(GinRummyLogic.Instance.GetScorePopupTitle());
		// The human's name comes from winnerSeat if its player is a GRPlayer and otherwise from
		// nextSeat; the bot's name follows the same rule with GRBotPlayer, so the code expects
		// exactly these two seats.
		string playerName = (GinRummyLogic.Instance.winnerSeat.player as GRPlayer) != null ? GinRummyLogic.Instance.winnerSeat.player.seat.playerName : GinRummyLogic.Instance.winnerSeat.nextSeat.player.seat.playerName;
		string botName = (GinRummyLogic.Instance.winnerSeat.player as GRBotPlayer) != null ? GinRummyLogic.Instance.winnerSeat.player.seat.playerName : GinRummyLogic.Instance.winnerSeat.nextSeat.player.seat.playerName;
		SetPlayersNames(playerName,botName);
		UpdateScores();
	}
	
	private void UpdateScores() {
		ResetScores();
		// Start of the visible window. Example: 7 rounds and 5 slots give ini 2 and end 7, so
		// slots 0 to 4 show rounds 3 to 7; 3 rounds and 5 slots give ini 0, and slots 3 and 4 stay
		// inactive.
		int ini = GinRummyLogic.Instance.winnerSeat.roundsScores.Count > _roundScores.Count ? GinRummyLogic.Instance.winnerSeat.roundsScores.Count-_roundScores.Count : 0;
		int end = GinRummyLogic.Instance.winnerSeat.roundsScores.Count;
		GRSeatData playerSeat = ( GinRummyLogic.Instance.winnerSeat.player as GRPlayer ) != null ? GinRummyLogic.Instance.winnerSeat : GinRummyLogic.Instance.winnerSeat.nextSeat;
		GRSeatData botSeat = ( GinRummyLogic.Instance.winnerSeat.player as GRBotPlayer ) != null ? GinRummyLogic.Instance.winnerSeat : GinRummyLogic.Instance.winnerSeat.nextSeat;
		int count = 0;
		while ( ini < end ) {
			GRRoundScore rScore = _roundScores[count];
			rScore.gameObject.SetActive(true);
			// Both seats' lists are read at the same index, which is bounded by winnerSeat's list
			// length; the round number shown starts at 1.
			rScore.UpdateData(ini+1, playerSeat.roundsScores[ini], botSeat.roundsScores[ini]);
			rScore.Show();
			ini++;
			count++;
		}
		UpdateTotal();
		if ( isFinalScore ) {
			UpdateFinalScore();
		}
	}
	
	/// <summary>
	/// Writes each seat's summed round points into its total label.
	/// </summary>
	private void UpdateTotal() {
		GRSeatData playerSeat = ( GinRummyLogic.Instance.winnerSeat.player as GRPlayer ) != null ? GinRummyLogic.Instance.winnerSeat : GinRummyLogic.Instance.winnerSeat.nextSeat;
		GRSeatData botSeat = ( GinRummyLogic.Instance.winnerSeat.player as GRBotPlayer ) != null ? GinRummyLogic.Instance.winnerSeat : GinRummyLogic.Instance.winnerSeat.nextSeat;
		_playerTotalText.Text = playerSeat.GetTotalRoundsPoints().ToString();
		_botTotalText.Text = botSeat.GetTotalRoundsPoints().ToString();
	}
	
	/// <summary>
	/// Grand total is round total plus line bonus plus game bonus, and a seat gets GAME_BONUS when
	/// its round total reaches MIN_WINNER_POINTS. The test is made per seat, so both seats can
	/// receive it. Example: 120 round points and 40 line bonus give 160 + GAME_BONUS if 120 &gt;=
	/// MIN_WINNER_POINTS, otherwise 160.
	/// </summary>
	private void UpdateFinalScore() {
		GRSeatData playerSeat = ( GinRummyLogic.Instance.winnerSeat.player as GRPlayer ) != null ? GinRummyLogic.Instance.winnerSeat : GinRummyLogic.Instance.winnerSeat.nextSeat;
		GRSeatData botSeat = ( GinRummyLogic.Instance.winnerSeat.player as GRBotPlayer ) != null ? GinRummyLogic.Instance.winnerSeat : GinRummyLogic.Instance.winnerSeat.nextSeat;
		int playerRT = playerSeat.GetTotalRoundsPoints();
		int botRT = botSeat.GetTotalRoundsPoints();
		
		int playerCLB = playerSeat.GetTotalLineBonusPoints();
		int playerGB = playerRT >= GRConstants.MIN_WINNER_POINTS ? GRConstants.GAME_BONUS : 0;
		int playerGT = playerRT + playerCLB + playerGB;
		
		int botCLB = botSeat.GetTotalLineBonusPoints();
		int botGB = botRT >= GRConstants.MIN_WINNER_POINTS ? GRConstants.GAME_BONUS : 0;
		int botGT = botRT + botCLB + botGB;
		
		_playerLineBonusText.Text = playerCLB.ToString();
		_playerGameBonusText.Text = playerGB.ToString();
		_playerGrandTotalText.Text = playerGT.ToString();
		_botLineBonusText.Text = botCLB.ToString();
		_botGameBonusText.Text = botGB.ToString();
		_botGrandTotalText.Text = botGT.ToString();
	}
	
	/// <summary>
	/// Rows are hidden only if they are active in the hierarchy, and then every row is deactivated
	/// so no stale rounds remain when fewer are shown.
	/// </summary>
	private void ResetScores() {
		for ( int i=0;i<_roundScores.Count;i++ ) {
			GRRoundScore rs = _roundScores[i];
			if ( rs.gameObject.activeInHierarchy ) {
				rs.Hide();
			}
			rs.gameObject.SetActive(false);
		}
	}
	
	#endregion
	
	#region Actions
	
	/// <summary>
	/// Replaces the OnClick delegates rather than adding to them, and initializes first so it can
	/// run before UpdateData. In final mode playNextRoundAction is ignored.
	/// </summary>
	public void UpdateButtonActions(Action<F2UUIBaseButton> newGameAction, Action<F2UUIBaseButton> playNextRoundAction = null) {
		if ( !_isInitialized ) {
			Initialize();
		}
		_resetScoresButton.OnClick = newGameAction;
		if ( !isFinalScore ) {
			_nextRoundButton.OnClick = playNextRoundAction;
		}
	}
	#endregion
}
