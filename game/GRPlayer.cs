/*
 * Drives the local player's turn by wiring card, pile and button callbacks and pairing each change
 * to the visual seat with the same change to the seat's card data. DrawACard arms taps on the top
 * cards of the deck and the discard pile. The chosen card moves into the hand, then the stored
 * draw callback fires and the knock button is set from the new draw result. DiscardCard arms every
 * hand card. A tap, or the knock button, moves one card to both discard piles before the discard
 * callback fires. The stored callbacks act as guards: each is invoked once and then nulled, so
 * later taps do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GRPlayer : GRBasePlayer
{
    /// <summary>
    /// Number of full scans over the deadwood during layoff, since one layoff can make room for
    /// another.
    /// </summary>
    private const int LayoffPasses = 4;
    private const float LayoffDelay = 0.3f;
    private const string InvalidDiscardSound = "GR/sounds/sfx/invalid_discard";
    private const string InvalidDiscardMessage = "Can't discard the recent card from discard pile";

    /// <summary>
    /// Recorded when a drag starts so that OnDragComplete can tell a real move from a hold that
    /// never moved.
    /// </summary>
    private Vector3 initialDragPosition = Vector3.zero;

    public GRPlayer(GRSeat parentSeat) : base(parentSeat)
    {
        // The knock buttons stay disabled until UpdateKnockButton sees a Gin, Big Gin or Knock
        // draw result.
        DeactivateKnockButton();
    }

    #region Turn.
    public override void DrawACard(System.Action<GRBasePlayer> onDrawCardCompleted)
    {
        // Hand cards become draggable and tappable before the draw. drawResult is reset so the
        // knock button cannot reflect an earlier turn.
        AssignCardsHoldEvents();
        AssignOnTapForDragging();
        base.DrawACard(onDrawCardCompleted);
        drawFromDeck = false;
        seat.Data.drawResult = GinRummyLogic.Result.None;
        AssignDrawingTapEvents();
    }

    public override void DiscardCard(System.Action<GRBasePlayer> onDiscardCardCompleted)
    {
        // Each hand card's tap now goes to OnDiscardingCardTapped, replacing the draw-step
        // handler.
        base.DiscardCard(onDiscardCardCompleted);
        seat.Data.discardResult = GinRummyLogic.Result.None;
        AssignDiscardingTapEvents();
    }

    private void OnDrawingCardFromDeckTapped(GRCard card)
    {
        // A null callback means the draw already happened, so a second tap is ignored.
        if(_onDrawCardCompleted == null)
        {
            return;
        }

        // The other pile's tap is cleared so the player cannot also draw from it.
        GinRummyController.Instance.discardPile.GetTopCard(false).OnCardTapped = null;
        seat.AdjustCardsForDrawing();
        // The visual deck and the logic deck each pop their top card so the two stay in step.
        card = GinRummyController.Instance.deck.GetTopCard(true);
        GRCardData cardData = GinRummyLogic.Instance.deck.GetTopCard(true);
        // A deck draw leaves no card blocked from discarding this turn.
        seat.Data.lastFromDiscard = null;
        seat.Data.cardsPile.AddCard(cardData, true);
        seat.Data.UpdateMeldsAndDeadwood();
        seat.UpdateMeldsAndDeadwood();
        drawFromDeck = true;
        // OnDrawnCardAdded runs when the seat finishes adding the card. Hold events are then
        // assigned again over seat.cards as it stands.
        seat.AddCard(card, OnDrawnCardAdded, false);
        AssignCardsHoldEvents();
    }

    private void OnDrawingCardFromDiscardPileTapped(GRCard card)
    {
        if(_onDrawCardCompleted == null)
        {
            return;
        }

        GinRummyController.Instance.deck.GetTopCard(false).OnCardTapped = null;
        seat.AdjustCardsForDrawing();
        card = GinRummyController.Instance.discardPile.GetTopCard(true);
        GRCardData cardData = GinRummyLogic.Instance.discardPile.GetTopCard(true);
        // Recorded so this card cannot be discarded this turn and is skipped when choosing a knock
        // discard.
        seat.Data.lastFromDiscard = cardData;
        seat.Data.cardsPile.AddCard(cardData, false);
        seat.Data.UpdateMeldsAndDeadwood();
        seat.UpdateMeldsAndDeadwood();
        seat.AddCard(card, OnDrawnCardAdded, false);
        AssignCardsHoldEvents();
    }

    private void OnDrawnCardAdded(GRCard card)
    {
        // The callback is nulled right after it runs, which makes the tap guards reject further
        // draws.
        _onDrawCardCompleted(this);
        _onDrawCardCompleted = null;
        seat.Data.UpdateDrawResult();
        UpdateKnockButton();
    }

    private void OnDiscardingCardTapped(GRCard card)
    {
        // Denial returns before any handler is cleared, so the player can still tap another card.
        if(seat.Data.lastFromDiscard != null && card.Data.IsSameOf(seat.Data.lastFromDiscard))
        {
            DenyDiscard(card);
            return;
        }

        if(_onDiscardCardCompleted != null)
        {
            // The knock button and all card taps are turned off first so no second discard can
            // start while this card moves.
            seat.Data.discardResult = GinRummyLogic.Result.None;
            ActivateKnockButton(false);
            DeassignSeatCardsTapEvents();
            seat.Data.cardsPile.RemoveCard(card.Data);
            seat.cards.Remove(card);
            seat.Data.UpdateMeldsAndDeadwood();
            seat.UpdateMeldsAndDeadwood();

            if(_onDiscardCardCompleted != null)
            {
                seat.AdjustCardsForDiscarding();
                GinRummyLogic.Instance.discardPile.AddCard(card.Data, true);
                // The discard callback runs only after the visual pile finishes adding the card.
                GinRummyController.Instance.discardPile.AddCard(card, (GRCard discarded) =>
                {
                    _onDiscardCardCompleted(this);
                    _onDiscardCardCompleted = null;
                }, false);
            }
        }

        // Drag events are cleared after a valid discard tap, and also when no discard step is
        // active. They are not cleared after a denial.
        DeassignCardsHoldEvents();
    }

    /// <summary>
    /// Gives sound, animation and on-screen feedback for a refused card.
    /// </summary>
    private void DenyDiscard(GRCard card)
    {
        F2USoundManager.Instance.PlaySFX(InvalidDiscardSound, F2USoundChannel.Priorities.Normal, null);
        card.ShowDenied(null);
        GRMessageController.Instance.UpdateMessage(InvalidDiscardMessage);
    }

    private void AssignDrawingTapEvents()
    {
        GinRummyController.Instance.deck.GetTopCard(false).OnCardTapped = OnDrawingCardFromDeckTapped;
        GinRummyController.Instance.discardPile.GetTopCard(false).OnCardTapped = OnDrawingCardFromDiscardPileTapped;
    }

    private void AssignDiscardingTapEvents()
    {
        foreach(GRCard card in seat.cards)
        {
            card.OnCardTapped = OnDiscardingCardTapped;
        }
    }

    private void DeassignSeatCardsTapEvents()
    {
        foreach(GRCard card in seat.cards)
        {
            card.OnCardTapped = null;
        }
    }
    #endregion

    #region Layoff.
    public override void CheckForLayoff(System.Action<GRBasePlayer> onLayoffComplete)
    {
        base.CheckForLayoff(onLayoffComplete);
        seat.StartCoroutine(CheckForLayoff());
    }

    /// <summary>
    /// Waits, one fixed update at a time, while animations are paused. It then tries to lay each
    /// deadwood card onto the opponent's completed melds. For example, with deadwood [A, B] and A
    /// accepted, A is laid off, i drops to -1, the loop raises it to 0, and B is checked next.
    /// </summary>
    private IEnumerator CheckForLayoff()
    {
        while(F2UAnimationManager.Instance.IsPaused)
        {
            yield return new WaitForFixedUpdate();
        }

        seat.Data.allDeadWood.Sort();
        // The opponent is reached through the next seat's player.
        GRSeat opponentSeat = seat.Data.nextSeat.player.seat;

        for(int pass = 0; pass < LayoffPasses; pass++)
        {
            bool isLastPass = pass == LayoffPasses - 1;

            // Cards.Count is read on every step because each layoff shrinks the deadwood list.
            for(int i = 0; i < seat.Data.allDeadWood.Cards.Count; i++)
            {
                GRCardData card = seat.Data.allDeadWood.Cards[i];

                for(int j = 0; j < opponentSeat.Data.melds.Count; j++)
                {
                    GRMeldData meldData = opponentSeat.Data.melds[j];
                    // A card goes only to the first completed meld that accepts it.
                    if(!meldData.IsCompleted || !meldData.IsValidToAdd(card, true))
                    {
                        continue;
                    }

                    GRCard layoffCard = GetCardByData(card);
                    // Only the last card of the last pass carries the completion callback, which
                    // fires when its meld animation ends.
                    bool isLastLayoff = isLastPass && i + 1 == seat.Data.allDeadWood.Cards.Count;

                    seat.Data.cardsPile.RemoveCard(card);
                    seat.Data.UpdateMeldsAndDeadwood();
                    seat.cards.Remove(layoffCard);
                    seat.ShowMeldsAndDeadwoodCards(false, false, null);
                    opponentSeat.Data.cardsPile.AddCard(card, true);

                    System.Action<GRCard> onCardLaidOff = null;
                    if(isLastLayoff)
                    {
                        onCardLaidOff = (GRCard laidOff) =>
                        {
                            if(_onLayoffComplete != null)
                            {
                                _onLayoffComplete(this);
                                _onLayoffComplete = null;
                            }
                        };
                    }
                    opponentSeat.AddLayoffCardToMeld(layoffCard, meldData, onCardLaidOff);

                    // The hand changed above: the card is laid off on this one meld, and the next
                    // deadwood card now sits at index i.
                    yield return new WaitForSeconds(LayoffDelay);
                    i--;
                    break;
                }
            }

            // Deadwood is recomputed between passes, because the hand changed and a fresh grouping
            // may allow more layoffs.
            if(!isLastPass)
            {
                seat.Data.UpdateMeldsAndDeadwood();
            }
        }

        seat.UpdateMeldsAndDeadwood();
        seat.ShowMeldsAndDeadwoodCards(false, false, null);

        // This covers the case where nothing was laid off. Whichever of this and the last layoff's
        // callback runs first reports completion; the other then finds null.
        if(_onLayoffComplete != null)
        {
            _onLayoffComplete(this);
            _onLayoffComplete = null;
        }
    }
    #endregion

    #region Dragging.
    /// <summary>
    /// Every hand card gets the same three drag callbacks.
    /// </summary>
    private void AssignCardsHoldEvents()
    {
        foreach(GRCard card in seat.cards)
        {
            card.ActivateDrag(true);
            card.OnDragStarted = OnDragStarted;
            card.OnDragging = OnDragging;
            card.OnDragComplete = OnDragComplete;
        }
    }

    private void DeassignCardsHoldEvents()
    {
        foreach(GRCard card in seat.cards)
        {
            card.ClearDragEvents();
        }
    }

    private void OnDragStarted(GRCard sender)
    {
        initialDragPosition = sender.transform.localPosition;
        sender.ShowHold(null);
    }

    private void OnDragging(GRCard sender)
    {
        seat.AdjustFixedPosition(sender);
    }

    private void OnDragComplete(GRCard sender)
    {
        // A hold that ends where it began changes nothing. Only a real move is passed to the seat
        // and turns the card face up.
        if(initialDragPosition != sender.transform.localPosition)
        {
            seat.OnDragComplete(sender);
            sender.ShowFaceUp(null, false);
        }
    }

    private void AssignOnTapForDragging()
    {
        foreach(GRCard card in seat.cards)
        {
            card.OnCardTapped = OnCardTappedForDragging;
        }
    }

    /// <summary>
    /// This handles hand-card taps during the draw step. With no discard-pile card taken, the card
    /// is shown face up. The card just taken from the discard pile is refused. Any other card is
    /// ignored.
    /// </summary>
    private void OnCardTappedForDragging(GRCard sender)
    {
        if(seat.Data.lastFromDiscard == null)
        {
            sender.ShowFaceUp(null, false);
            return;
        }

        if(sender.Data.IsSameOf(seat.Data.lastFromDiscard))
        {
            DenyDiscard(sender);
        }
    }
    #endregion

    #region Knock button.
    public void UpdateKnockButton()
    {
        string buttonText;
        switch(seat.Data.drawResult)
        {
            case GinRummyLogic.Result.BigGin:
                buttonText = "BIG GIN";
                break;
            case GinRummyLogic.Result.Gin:
                buttonText = "GIN";
                break;
            case GinRummyLogic.Result.Knock:
                buttonText = "KNOCK";
                break;
            default:
                // Any other result, including None, leaves the buttons untouched, so they stay
                // disabled unless enabled earlier.
                return;
        }

        seat.landscapeKnockButton.Text.Text = buttonText;
        seat.portraitKnockButton.Text.Text = buttonText;
        ActivateKnockButton(true);
    }

    /// <summary>
    /// Enabling clears IsDisabled and wires both clicks. Disabling sets both flags and removes the
    /// handlers.
    /// </summary>
    private void ActivateKnockButton(bool active = true)
    {
        if(active)
        {
            if(seat.landscapeKnockButton.IsDisabled)
            {
                seat.landscapeKnockButton.IsDisabled = false;
            }
            if(seat.portraitKnockButton.IsDisabled)
            {
                seat.portraitKnockButton.IsDisabled = false;
            }
            seat.landscapeKnockButton.OnClick = OnKnockButtonTapped;
            seat.portraitKnockButton.OnClick = OnKnockButtonTapped;
        }
        else
        {
            seat.landscapeKnockButton.IsDisabled = true;
            seat.portraitKnockButton.IsDisabled = true;
            seat.landscapeKnockButton.OnClick = null;
            seat.portraitKnockButton.OnClick = null;
        }
    }

    /// <summary>
    /// This only disables the buttons; click handlers are left as they were.
    /// </summary>
    private void DeactivateKnockButton()
    {
        seat.landscapeKnockButton.IsDisabled = true;
        seat.portraitKnockButton.IsDisabled = true;
    }

    private void OnKnockButtonTapped(F2UUIBaseButton sender)
    {
        // The button lights up once the drawn card lands, but the knock waits for the discard step.
        if(_onDiscardCardCompleted == null)
        {
            return;
        }

        GRCard discardCard = null;
        seat.Data.discardResult = GinRummyLogic.Result.None;

        switch(seat.Data.drawResult)
        {
            // Big Gin ends the discard step with no card discarded. The callback is nulled here,
            // so the check below returns.
            case GinRummyLogic.Result.BigGin:
                seat.ShowKnockDialog("BIG GIN", false);
                seat.Data.discardResult = GinRummyLogic.Result.BigGin;
                if(_onDiscardCardCompleted != null)
                {
                    _onDiscardCardCompleted(this);
                    _onDiscardCardCompleted = null;
                }
                break;
            case GinRummyLogic.Result.Gin:
                seat.ShowKnockDialog("GIN", false);
                // Gin discards the last card of the deadwood list.
                discardCard = SelectDiscardCardToGoGin();
                seat.Data.discardResult = GinRummyLogic.Result.Gin;
                break;
            case GinRummyLogic.Result.Knock:
                seat.ShowKnockDialog("KNOCK", false);
                discardCard = SelectDiscardCardToKnock();
                seat.Data.discardResult = GinRummyLogic.Result.Knock;
                break;
        }

        if(_onDiscardCardCompleted == null)
        {
            return;
        }

        // A Gin or Knock result is needed here, or discardCard is still null. As with a plain
        // discard, neither the button nor a card answers a tap while this one moves.
        ActivateKnockButton(false);
        DeassignSeatCardsTapEvents();
        seat.Data.cardsPile.RemoveCard(discardCard.Data);
        seat.cards.Remove(discardCard);
        seat.Data.UpdateMeldsAndDeadwood();
        seat.UpdateMeldsAndDeadwood();
        GinRummyLogic.Instance.discardPile.AddCard(discardCard.Data, true);
        // The callback is checked again when the card lands, and taps are cleared once more after
        // it runs.
        GinRummyController.Instance.discardPile.AddCard(discardCard, (GRCard discarded) =>
        {
            if(_onDiscardCardCompleted != null)
            {
                _onDiscardCardCompleted(this);
                _onDiscardCardCompleted = null;
            }
            DeassignSeatCardsTapEvents();
        }, false);
    }

    private GRCard SelectDiscardCardToGoGin()
    {
        GRCardData cardData = seat.Data.allDeadWood.GetLastCard();
        return GetCardByData(cardData);
    }

    private GRCard SelectDiscardCardToKnock()
    {
        // Knocking discards the highest deadwood card but the one just taken from the discard pile.
        GRCardData cardData = seat.Data.allDeadWood.GetHighestCard(seat.Data.lastFromDiscard);
        return GetCardByData(cardData);
    }
    #endregion
}
