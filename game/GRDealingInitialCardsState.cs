/*
 * Deals a new hand with the deck buttons disabled and raises a flag when the deck reports
 * completion; on exit the turn passes to the next seat and the flag clears.
 */
using UnityEngine;

public class GRDealingInitialCardsState : F2UFSMState
{
	bool _gotoDrawingACardState;
	
	public GRDealingInitialCardsState() : base() {}
	
	public override void OnEnter()
	{
		base.OnEnter();
		GinRummyController.Instance.ActiveDeckButtons(false);
		GinRummyController.Instance.deck.DealNewHand(OnDealingCardsComplete);
	}

	public override void OnExit()
	{
		GinRummyLogic.Instance.currentSeat = GinRummyLogic.Instance.currentSeat.nextSeat;
		_gotoDrawingACardState = false;
		base.OnExit();
	}
	
	public bool GotoDrawingACardState()
	{
		return _gotoDrawingACardState;
	}
	
	void OnDealingCardsComplete(GRCard sender)
	{
		_gotoDrawingACardState = true;
	}
}
