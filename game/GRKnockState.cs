/*
 * Runs when a knock is shown. On entry it hides banner ads, reveals melds and deadwood for both
 * seats, and, when the current seat's drawResult is Knock, asks the opponent to lay off cards. The
 * layoff callback starts a coroutine that waits out pauses plus one second before GotoNextState
 * turns true.
 */
using System.Collections;


using UnityEngine;

public class GRKnockState : F2UFSMState {
    private bool _gotoNextState;
    
    public GRKnockState() {
    }
    
    public override void OnEnter() {
		AdManager.Instance.HideBanners();
		base.OnEnter();
        
        _gotoNextState = false;

        GinRummyLogic.Instance.currentSeat.player.seat.ShowMeldsAndDeadwoodCards( true, false, null );
        GinRummyLogic.Instance.currentSeat.nextSeat.player.seat.ShowMeldsAndDeadwoodCards( true, false, null );

        // For any other result no layoff is requested, and nothing here sets the flag.
        if( GinRummyLogic.Instance.currentSeat.drawResult == GinRummyLogic.Result.Knock ) {
            GinRummyLogic.Instance.currentSeat.nextSeat.player.CheckForLayoff( OnLayoffComplete );
        }
    }
    
    private void OnLayoffComplete( GRBasePlayer sender ) {
        GinRummyController.Instance.StartCoroutine( WaitForNextState() );
    }
    
    public override void OnExit() {
        base.OnExit();
    }
    
    public bool GotoNextState() {
        return _gotoNextState;
    }
    
    private IEnumerator WaitForNextState() {
        while( F2UAnimationManager.Instance.IsPaused ) {
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds( 1.0f );
        _gotoNextState = true;
    }
}
