/*
 * Drives a computer-controlled player through drawing, discarding and laying off, keeping the
 * seat's logical card data (seat.Data) in step with its on-screen cards (seat.cards). Each public
 * action stores its callback through the base class and picks a card with a private selection
 * helper. It then updates the logical piles at once and calls back only when the card animation
 * finishes. DrawACard resets drawResult and recomputes it after the draw, and DiscardCard reads it
 * to choose big gin, gin, knock or a plain discard. Layoffs run as a coroutine hosted by the seat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GRBotPlayer : GRBasePlayer
{
    public GRBotPlayer(GRSeat seat) : base(seat)
    {

    }

    public override void DrawACard(System.Action<GRBasePlayer> onDrawCardCompleted)
    {
        base.DrawACard(onDrawCardCompleted);

        seat.AdjustCardsForDrawing();

        // Cleared here and recomputed only after the draw callback has run, so that callback still
        // sees None.
        seat.Data.drawResult = GinRummyLogic.Result.None;

        // Must come before the branch below, because SelectCardToDraw is what sets drawFromDeck.
        GRCardData cardData = SelectCardToDraw();

        GRCard card = null;

        if (drawFromDeck)
        {
            // Null after a deck draw; after a discard draw it holds the taken card and is passed
            // to the discard selection helpers.
            seat.Data.lastFromDiscard = null;
            card = GinRummyController.Instance.deck.GetTopCard();
        }
        else
        {
            seat.Data.lastFromDiscard = cardData;
            card = GinRummyController.Instance.discardPile.GetTopCard();
        }

        // The logical pile gains the card at once, while the visual card joins the seat only when
        // the AddCard animation completes.
        seat.Data.cardsPile.AddCard(cardData, isFromDeck: true);

        seat.AddCard(card, (_card) =>
       {
           onDrawCardCompleted(this);

           seat.Data.UpdateMeldsAndDeadwood();
           seat.Data.UpdateDrawResult();
       });
    }

    public override void DiscardCard(System.Action<GRBasePlayer> onDiscardCardCompleted)
    {
        base.DiscardCard(onDiscardCardCompleted);
        GRCard card = null;

        seat.Data.discardResult = GinRummyLogic.Result.None;

        switch (seat.Data.drawResult)
        {
            // Big gin discards nothing: the callback is invoked and the field cleared here, so the
            // discard block below is skipped.
            case GinRummyLogic.Result.BigGin:
                seat.ShowKnockDialog("BIG GIN");
                seat.Data.discardResult = GinRummyLogic.Result.BigGin;
                _onDiscardCardCompleted(this);
                _onDiscardCardCompleted = null;
                break;

            case GinRummyLogic.Result.Gin:
                seat.ShowKnockDialog("GIN");
                card = SelectDiscardCardToGoGin();
                seat.Data.discardResult = GinRummyLogic.Result.Gin;
                break;

            case GinRummyLogic.Result.Knock:
                seat.ShowKnockDialog("KNOCK");
                card = SelectDiscardCardToKnock();
                seat.Data.discardResult = GinRummyLogic.Result.Knock;
                break;

            default:
                card = SelectDiscardCard();
                seat.Data.discardResult = GinRummyLogic.Result.None;
                break;
        }

        // The field is null only after the big gin case. Every other case removes the chosen card
        // from the seat and its logical pile, then adds it to the logic discard pile as data and
        // to the controller's pile as an animated card.
        if (_onDiscardCardCompleted != null)
        {
            seat.cards.Remove(card);

            seat.Data.cardsPile.RemoveCard(card.Data);

            seat.AdjustCardsForDiscarding();

            GinRummyLogic.Instance.discardPile.AddCard(card.Data, isFromDeck: true);

            GinRummyController.Instance.discardPile.AddCard(card, (_card) =>
            {
                // The callback runs before melds and deadwood are recomputed for the smaller hand.
                onDiscardCardCompleted(this);

                seat.Data.UpdateMeldsAndDeadwood();
            });
        }
    }

    public override void CheckForLayoff(Action<GRBasePlayer> onLayoffComplete)
    {
        base.CheckForLayoff(onLayoffComplete);

        // The layoff waits and animates, so it runs as a coroutine on the seat, and the callback
        // stored by the base call fires when it ends.
        seat.StartCoroutine(CheckForLayoff());
    }

    IEnumerator CheckForLayoff()
    {
        // Polls once per fixed update for as long as animations are paused.
        while (F2UAnimationManager.Instance.IsPaused)
            yield return new WaitForFixedUpdate();

        seat.Data.allDeadWood.Sort();

        // The opponent is taken to be the player at the next seat.
        GRSeat opponentSeat = seat.Data.nextSeat.player.seat;

        // Several passes, since each layoff changes the deadwood
        for (int pass = 0; pass < 4; pass++)
        {
            bool lastPass = pass == 3;

            for (int i = 0; i < seat.Data.allDeadWood.Cards.Count; i++)
            {
                var card = seat.Data.allDeadWood.Cards[i];
                for (int j = 0; j < opponentSeat.Data.melds.Count; j++)
                {
                    var meldData = opponentSeat.Data.melds[j];

                    if (meldData.IsCompleted && meldData.IsValidToAdd(card))
                    {
                        GRCard layOffCard = GetCardByData(card);

                        // Counted before the card is removed. On the last pass with two deadwood
                        // cards, a match at i = 1 makes this the final card, so its animation
                        // carries the completion callback.
                        bool isLastCard = lastPass && i + 1 == seat.Data.allDeadWood.Cards.Count;

                        // add the card to the opponent meld
                        seat.Data.cardsPile.RemoveCard(card);

                        // Rebuilds allDeadWood without the laid-off card; the loop rereads its
                        // Count on every check.
                        seat.Data.UpdateMeldsAndDeadwood();

                        seat.cards.Remove(layOffCard);

                        seat.ShowMeldsAndDeadwoodCards(false, false);

                        // The card moves to the opponent's logical pile at once, and the visual
                        // card follows through AddLayoffCardToMeld.
                        opponentSeat.Data.cardsPile.AddCard(card, isFromDeck: true);

                        if (isLastCard)
                        {
                            opponentSeat.AddLayoffCardToMeld(layOffCard, meldData, (_card) =>
                            {
                                if (_onLayoffComplete != null)
                                {
                                    _onLayoffComplete(this);
                                    _onLayoffComplete = null;
                                }
                            });
                        }
                        else
                        {
                            opponentSeat.AddLayoffCardToMeld(layOffCard, meldData);
                        }

                        // The 0.3 s pause spaces out the layoff animations. The break allows at
                        // most one meld per deadwood card in each pass; the next card now sits at i.
                        yield return new WaitForSeconds(0.3f);
                        i--;
                        break;
                    }
                }
            }

            // Refreshes melds and deadwood between passes so a later pass sees the changed hand;
            // the last pass skips this because the seat-level update below follows.
            if (!lastPass)
                seat.Data.UpdateMeldsAndDeadwood();
        }

        seat.UpdateMeldsAndDeadwood();
        seat.ShowMeldsAndDeadwoodCards(false, false);

        // The callback is cleared after each call, so whichever of this call and the last-card
        // animation callback runs first is the only one to invoke it.
        if (_onLayoffComplete != null)
        {
            _onLayoffComplete(this);
            _onLayoffComplete = null;
        }
    }

    // --------------------------------------------------------------------------------------------
    // SELECT CARD AREA
    // --------------------------------------------------------------------------------------------
    private GRCardData SelectCardToDraw()
    {
        // Starts false so that both early returns mean a discard-pile draw; only the fall-through
        // sets it back to true.
        drawFromDeck = false;

        // The top discard is tested against completed melds, then partial melds; GetTopCard()
        // without an argument is called only once a meld accepts it.
        GRCardData cardToDraw = GinRummyLogic.Instance.discardPile.GetTopCard(false);

        // Search amongst the completed melds
        for (int i = 0; i < seat.Data.melds.Count; i++)
        {
            GRMeldData meldData = seat.Data.melds[i];
            if (meldData.IsValidToAdd(cardToDraw))
            {
                cardToDraw = GinRummyLogic.Instance.discardPile.GetTopCard();
                return cardToDraw;
            }
        }

        // Search amongs the partial melds
        for (int i = 0; i < seat.Data.partialMelds.Count; i++)
        {
            GRMeldData meldData = seat.Data.partialMelds[i];
            if (meldData.IsValidToAdd(cardToDraw))
            {
                cardToDraw = GinRummyLogic.Instance.discardPile.GetTopCard();
                return cardToDraw;
            }
        }

        // Neither kind of meld accepts the top discard, so the deck's top card is taken.
        cardToDraw = GinRummyLogic.Instance.deck.GetTopCard();
        drawFromDeck = true;

        return cardToDraw;
    }

    private GRCard SelectDiscardCard()
    {
        // Order of preference: highest single deadwood, then the highest partial-meld card, then a
        // card from a completed sequence or group of four or more, then the seat's last card.
        GRCardData cardToDiscard = seat.Data.singleDeadWood.GetHighestCard(seat.Data.lastFromDiscard);

        GRCard card = null;

        // Search on the single deadwood
        if (cardToDiscard != null)
        {
            card = GetCardByData(cardToDiscard);
        }
        // Search on the partial melds
        else if (seat.Data.partialMelds.Count > 0)
        {
            // Partial melds are tried only when no single deadwood was chosen, and completed melds
            // only when there are no partial melds at all. A null from the partial melds therefore
            // falls straight to the last-card fallback.
            cardToDiscard = GetHighestPointCardFromPartialMelds(seat.Data.lastFromDiscard);

            if (cardToDiscard != null)
            {
                card = GetCardByData(cardToDiscard);
            }
        }
        else if (seat.Data.melds.Count > 0)
        {
            // Avoid discarding from completed sequences with more than three cards
            cardToDiscard = GetHighestPointCardFromCompleteSequences(seat.Data.lastFromDiscard);

            if (cardToDiscard != null)
            {
                card = GetCardByData(cardToDiscard);
            }
            else
            {
                // Avoid discarding from completed groups with more than three cards
                cardToDiscard = GetCardFromCompleteGroups(seat.Data.lastFromDiscard);
                if (cardToDiscard != null)
                {
                    card = GetCardByData(cardToDiscard);
                }
            }
        }

        // Last card
        if (card == null)
        {
            // Reached whenever every helper that applied returned null.
            card = seat.cards[seat.cards.Count - 1];
        }


        return card;
    }

    private GRCard SelectDiscardCardToGoGin()
    {
        // Going gin discards the last entry of allDeadWood.
        GRCardData cardToDiscard = seat.Data.allDeadWood.GetLastCard();

        return GetCardByData(cardToDiscard);
    }

    private GRCard SelectDiscardCardToKnock()
    {
        // Knocking discards the highest deadwood card; unlike in SelectDiscardCard,
        // lastFromDiscard is not passed here.
        GRCardData cardToDiscard = seat.Data.allDeadWood.GetHighestCard();

        return GetCardByData(cardToDiscard);
    }

    // Find the highest point card on partial melds
    private GRCardData GetHighestPointCardFromPartialMelds(GRCardData card)
    {
        List<GRCardData> auxList = new List<GRCardData>();

        for (int i = 0; i < seat.Data.partialMelds.Count; i++)
        {
            GRMeldData meldData = seat.Data.partialMelds[i];
            // One candidate per partial meld: that meld's highest card for the given
            // lastFromDiscard value.
            auxList.Add(meldData.GetHighestCard(card));
        }

        // Candidates are ordered by Rank, highest first. With no partial meld, the result is
        // null.
        auxList = auxList.OrderByDescending(c => c.Rank).ToList();

        GRCardData result = null;

        if (auxList.Count > 0)
        {
            result = auxList[0];
        }

        return result;
    }

    private GRCardData GetHighestPointCardFromCompleteSequences(GRCardData card)
    {
        List<GRCardData> auxList = new List<GRCardData>();

        for (int i = 0; i < seat.Data.melds.Count; i++)
        {
            GRMeldData meldData = seat.Data.melds[i];

            // Only completed sequences of four or more cards qualify, so the meld keeps at least
            // three cards after giving one up.
            if (meldData is GRSequenceData && meldData.IsCompleted && meldData.Cards.Count >= 4)
            {
                auxList.Add(meldData.GetHighestCard(card));
            }
        }

        // OrderByDescending is stable, so among equal ranks the candidate from the earlier meld
        // wins. For example, ranks 9, 12, 12 give the 12 from the second meld.
        auxList = auxList.OrderByDescending(c => c.Rank).ToList();

        GRCardData result = null;

        if (auxList.Count > 0)
        {
            result = auxList[0];
        }

        return result;
    }

    private GRCardData GetCardFromCompleteGroups(GRCardData card)
    {
        List<GRCardData> auxList = new List<GRCardData>();

        for (int i = 0; i < seat.Data.melds.Count; i++)
        {
            GRMeldData meldData = seat.Data.melds[i];

            // Same test as for sequences, applied to completed groups of four or more cards.
            if (meldData is GRGroupData && meldData.IsCompleted && meldData.Cards.Count >= 4)
            {
                auxList.Add(meldData.GetHighestCard(card));
            }
        }

        GRCardData result = null;

        auxList = auxList.OrderByDescending(c => c.Rank).ToList();

        if (auxList.Count > 0)
        {
            result = auxList[0];
        }

        return result;
    }
}
