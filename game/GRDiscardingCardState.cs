/*
 * Runs the discard step of a turn. On entry it clears its three exit flags, posts a turn message
 * and, once animations are unpaused, asks the current seat's player to discard. When that
 * finishes, it waits for animations and one more second. It then reads the seat's discardResult
 * and sets one flag (end of hand, knock or draw), which the state machine polls through the
 * getters.
 */
using UnityEngine;
using System.Collections;

public class GRDiscardingCardState : F2UFSMState
{
	bool _gotoDrawingState;
	bool _gotoEndOfHandState;
	bool _gotoKnockState;
	
	public GRDiscardingCardState() : base()
	{

	}
	
	public override void OnEnter()
	{
		base.OnEnter();
		
		_gotoDrawingState = false;
		_gotoEndOfHandState = false;
		_gotoKnockState = false;
		
		// A bot seat gets a message naming its player; any other player gets the discard prompt.
		if (GinRummyLogic.Instance.currentSeat.player is GRBotPlayer)
		{
			GRMessageController.Instance.UpdateMessage(GinRummyLogic.Instance.currentSeat.player.seat.playerName + "'s turn!");
		}
		else
		{
			GRMessageController.Instance.UpdateMessage("Your turn. Discard a card from your hand.");
		}

		GinRummyController.Instance.StartCoroutine(WaitForDiscarding());
	}
	
	IEnumerator WaitForDiscarding()
	{
		// Polls each fixed step while the animation manager is paused, so the discard request is
		// only made once animations are running.
		while (F2UAnimationManager.Instance.IsPaused)
		{
			yield return new WaitForFixedUpdate();
		}
		// Delay until animations are cleared.
		GinRummyLogic.Instance.currentSeat.player.DiscardCard(OnDiscardCardComplete);
		yield return new WaitForSeconds(0f);
	}
	
	public override void OnExit()
	{
		base.OnExit();
	}
	
	void OnDiscardCardComplete(GRBasePlayer sender)
	{
		// Only a GRPlayer seat loses its sort handler when its discard completes.
		if (sender is GRPlayer)
		{
			sender.seat.ActivateSortButton(false);
		}

		GinRummyController.Instance.StartCoroutine(WaitForNextState());
	}



	IEnumerator WaitForNextState()
	{
		while (F2UAnimationManager.Instance.IsPaused)
		{
			yield return new WaitForFixedUpdate();
		}

		// A fixed one-second delay follows the end of any pause before the result is read.
		yield return new WaitForSeconds(1f);
		
		//process the result of the discard
		//if no result, draw or end of hand (no more cards)
		switch (GinRummyLogic.Instance.currentSeat.player.seat.Data.discardResult)
		{
			case GinRummyLogic.Result.BigGin:
				_gotoEndOfHandState = true;
				break;
			case GinRummyLogic.Result.Gin:
				_gotoEndOfHandState = true;
				break;
			case GinRummyLogic.Result.Knock:
				_gotoKnockState = true;
				break;
			default:
				// With no gin or knock result, the hand is recorded as a Tie on the seat's data
				// when the stock holds exactly STOCK_PILE_TIE_MIN_CARDS cards.
				if (GinRummyLogic.Instance.deck.Cards.Count == GRConstants.STOCK_PILE_TIE_MIN_CARDS)
				{
					GinRummyLogic.Instance.currentSeat.player.seat.Data.discardResult = GinRummyLogic.Result.Tie;
					_gotoEndOfHandState = true;
				}
				else
				{
					_gotoDrawingState = true;
					// The seat advances only on this path; after gin, big gin, knock or tie the
					// current seat stays the discarding player.
					GinRummyLogic.Instance.currentSeat = GinRummyLogic.Instance.currentSeat.nextSeat;
				}
				break;
		}
	}
	
	public bool GotoDrawingState()
	{
		return _gotoDrawingState;
	}
	
	public bool GotoEndOfHandState()
	{
		return _gotoEndOfHandState;
	}
	
	public bool GotoKnockState()
	{
		return _gotoKnockState;
	}
}
