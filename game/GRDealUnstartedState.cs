/*
 * Waits before a hand is dealt. Entering resets the exit flag, hides the knock dialog, shows a
 * prompt, enables the deck buttons and starts a new hand. A tap on either deck button or on the
 * deck's last card then raises the flag that GotoDealingInitialCardsState reports.
 */
using UnityEngine;

public class GRDealUnstartedState : F2UFSMState
{
	bool _gotoDealingInitialCardsState;
	
	public GRDealUnstartedState() : base()
	{
		// The button handlers are wired once at construction, so the controller and its deck must
		// exist before this state is built.
		GinRummyController.Instance.deck.landscapeButton.OnClick = OnDeckButtonTapped;
		GinRummyController.Instance.deck.portraitButton.OnClick = OnDeckButtonTapped;
	}
	
	public override void OnEnter()
	{
		_gotoDealingInitialCardsState = false;
		GinRummyController.Instance.HideKnockDialog();
		
		GinRummyController.Instance.deck.onLastCardTapped = OnLastCardTapped;
		GRMessageController.Instance.UpdateMessage("Tap the deck or press deal to start the game");
		GinRummyController.Instance.ActiveDeckButtons(true);
		GinRummyController.Instance.StartNewHand();
	}
	
	void OnDeckButtonTapped(F2UUIBaseButton sender)
	{
		DealInitialCards();
	}
	
	void OnLastCardTapped(GRCard sender)
	{
		DealInitialCards();
	}
	
	void DealInitialCards()
	{
		GotoDealingState();
	}
	
	void GotoDealingState()
	{
		// Only the first tap clears the last-card callback and the message; later taps change
		// nothing.
		if (!_gotoDealingInitialCardsState)
		{
			GinRummyController.Instance.deck.onLastCardTapped = null;
			GRMessageController.Instance.ClearMessage();
			_gotoDealingInitialCardsState = true;
		}
	}
	
	public bool GotoDealingInitialCardsState()
	{
		return _gotoDealingInitialCardsState;
	}
}
