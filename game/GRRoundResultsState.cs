/*
 * Shows a round's outcome and then waits for the player's choice. For Gin, BigGin or Tie, the
 * current seat's melds are revealed first and then the other seat's, and the round result is
 * updated only after both callbacks. Other results go straight to that update. A coroutine then
 * waits for pauses plus one second and opens the final popup at the end of the game, or the round
 * popup otherwise. Each button resets the table and ends in ShowAdInterstitial, which sets the
 * GotoNextState flag.
 */
using System.Collections;


using UnityEngine;

public class GRRoundResultsState : F2UFSMState {
    private bool _gotoNextState;
    
    public GRRoundResultsState(){
    }
    
    public override void OnEnter() {
		AdManager.Instance.HideBanners();
        // Cleared before any callback starts, so a flag left from an earlier round can't advance
        // the state early.
        _gotoNextState = false;
        
        if( GinRummyLogic.Instance.currentSeat.discardResult == GinRummyLogic.Result.Gin ||
            GinRummyLogic.Instance.currentSeat.discardResult == GinRummyLogic.Result.BigGin ||
            GinRummyLogic.Instance.currentSeat.discardResult == GinRummyLogic.Result.Tie ) {
            GinRummyLogic.Instance.currentSeat.player.seat.ShowMeldsAndDeadwoodCards( true, false, OnCurrentSeatShowMeldsComplete );
        } else {
            OnShowMeldsComplete();
        }
    }
    
    private void OnCurrentSeatShowMeldsComplete() {
        GinRummyLogic.Instance.currentSeat.nextSeat.player.seat.ShowMeldsAndDeadwoodCards( true, false, OnShowMeldsComplete );
    }
    
    private void OnShowMeldsComplete() {
        GinRummyLogic.Instance.UpdateRoundResult();
        GinRummyController.Instance.StartCoroutine( WaitForShowingPopup() );
    }
    
    private IEnumerator WaitForShowingPopup() {
        while( F2UAnimationManager.Instance.IsPaused ) {
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds( 1.0f );
        if( GinRummyLogic.Instance.isEndOfGame ) {
            GRPopupsController.Instance.ShowFinalResultsPopUp( OnNewGameEventForFinalScore );
        } else {
            GRPopupsController.Instance.ShowRoundResultsPopUp( OnNewGameEvent, OnNextRoundEvent );
        }
    }
    
    /// <summary>
    /// Unlike the new-game handlers, this keeps the logic's game state and only clears the table,
    /// melds and deadwood.
    /// </summary>
    private void OnNextRoundEvent( F2UUIBaseButton sender ) {
        GinRummyController.Instance.HideKnockDialog();
        GinRummyController.Instance.ResetCardsToDeck();
        GRPopupsController.Instance.HideResultPopUp();
        GinRummyController.Instance.ClearMeldsAndDeadwood();
        ShowAdInterstitial();
    }
    
    private void OnNewGameEvent( F2UUIBaseButton sender ) {
        GinRummyController.Instance.HideKnockDialog();
        GinRummyController.Instance.ResetCardsToDeck();
        GRPopupsController.Instance.HideResultPopUp();
        GinRummyLogic.Instance.StartNewGame();
        GinRummyController.Instance.StartNewGame();
        ShowAdInterstitial();
    }
    
    private void OnNewGameEventForFinalScore( F2UUIBaseButton sender ) {
        GinRummyController.Instance.HideKnockDialog();
        GinRummyController.Instance.ResetCardsToDeck();
        GRPopupsController.Instance.HideFinalResultPopUp();
        GinRummyLogic.Instance.StartNewGame();
        GinRummyController.Instance.StartNewGame();
        ShowAdInterstitial();
    }
    
	private void ShowAdInterstitial() {
		if(	AdManager.Instance.AdsEnabled ) {
			// The callback is assigned before the show request, so it is in place if the ad closes
			// at once.
			AdManager.Instance.OnInterstitialClosed = SetState;
			AdManager.Instance.TryToShowInterstitial();
		} else {
			SetState();
		}
	}
	
	private void SetState() {
		_gotoNextState = true;
	}
	
	public bool GotoNextState() {
		return _gotoNextState;
	}
}
