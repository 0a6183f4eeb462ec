/*
 * Base for players seated at a GRSeat: each action method only stores its completion callback in a
 * protected field for a subclass to invoke later. GetCardByData maps logical card data back to a
 * card the seat holds.
 */
using System;
using UnityEngine;

public abstract class GRBasePlayer
{
    protected Action<GRBasePlayer> _onDrawCardCompleted;
    protected Action<GRBasePlayer> _onDiscardCardCompleted;
    protected Action<GRBasePlayer> _onLayoffComplete;

    public GRSeat seat;

    public bool drawFromDeck = true;

    public GRBasePlayer(GRSeat seat)
    {
        this.seat = seat;
    }

    public virtual void DrawACard(System.Action<GRBasePlayer> onDrawCardCompleted)
    {
        _onDrawCardCompleted = onDrawCardCompleted;
    }

    public virtual void DiscardCard(System.Action<GRBasePlayer> onDiscardCardCompleted)
    {
        _onDiscardCardCompleted = onDiscardCardCompleted;
    }

    public virtual void CheckForLayoff(Action<GRBasePlayer> onLayoffComplete)
    {
        _onLayoffComplete = onLayoffComplete;
    }

    /// <summary>
    /// Linear search of the seat's cards that returns the first card whose data IsSameOf the
    /// argument, or null when none matches.
    /// </summary>
    public virtual GRCard GetCardByData(GRCardData cardData)
    {
        var count = this.seat.cards.Count;
        for (int i = 0; i < count; i++)
        {
            var card = this.seat.cards[i];
            if (cardData.IsSameOf(card.Data))
            {
                return card;
            }
        }

        return null;
    }

    protected virtual void ShowMeldsCards()
    {

    }

    protected virtual void ShowDeadWoodCards()
    {

    }
}
