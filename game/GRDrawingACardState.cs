/*
 * Runs a turn's draw. On entry it posts a turn message and, for a non-bot player, enables the sort
 * button. A coroutine then waits out any animation pause and asks the current player to draw. When
 * the draw callback fires, a second coroutine waits for pauses to end plus one second and sets the
 * flag that GotoDiscardingState reports.
 */
using System.Collections;


using UnityEngine;

public class GRDrawingACardState : F2UFSMState {
    private bool _gotoDiscardingState;

    public GRDrawingACardState(){
    }

    public override void OnEnter() {
        base.OnEnter();
        // Cleared on every entry, so a flag left from a previous turn can't skip this draw.
        _gotoDiscardingState = false;

        if( GinRummyLogic.Instance.currentSeat.player is GRBotPlayer ) {
            GRMessageController.Instance.UpdateMessage( GinRummyLogic.Instance.currentSeat.player.seat.playerName + "'s turn!" );
        } else {
            GinRummyLogic.Instance.currentSeat.player.seat.ActivateSortButton( true );
            GRMessageController.Instance.UpdateMessage( "Your turn. Draw a card!" );
        }

        GinRummyController.Instance.StartCoroutine( WaitForDrawing() );
    }

    private IEnumerator WaitForDrawing() {
        while( F2UAnimationManager.Instance.IsPaused ) {
            yield return new WaitForFixedUpdate();
        }
        GinRummyLogic.Instance.currentSeat.player.DrawACard( OnDrawCardCompleted );
        yield return new WaitForSeconds( 0f );
    }

    private void OnDrawCardCompleted( GRBasePlayer sender ) {
        GinRummyController.Instance.StartCoroutine( WaitForDiscardingState() );
    }

    private IEnumerator WaitForDiscardingState() {
        while( F2UAnimationManager.Instance.IsPaused ) {
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds( 1.0f );
        _gotoDiscardingState = true;
    }

    public override void OnExit() {
        base.OnExit();
    }

    public bool GotoDiscardingState() {
        return _gotoDiscardingState;
    }
}
